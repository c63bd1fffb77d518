/*
 * Resolves the current person id into a PersonReadDto taken from PersonStateStore. It reloads when
 * the id changes. It also takes the new DTO when the store reports a change to the person with
 * that id.
 */
namespace NorreVio.App.Client.CascadingValueProviders;

public class PersonProvider : ValueProvider<PersonReadDto>
{
    public PersonProvider(PersonIdProvider personIdProvider, PersonStateStore personStateStore)
    {
        _personIdProvider = personIdProvider;
        _personStateStore = personStateStore;
        DoNowThen.UndoOnDispose(
            () => _personIdProvider.ValueChanged += OnPersonIdChanged,
            () => _personIdProvider.ValueChanged -= OnPersonIdChanged);
        DoNowThen.UndoOnDispose(
            () => _personStateStore.PersonChanged += OnPersonChanged,
            () => _personStateStore.PersonChanged -= OnPersonChanged);
        // The store lookup may return null; the null-forgiving operator only silences the
        // compiler.
        Value = _personStateStore.Person(_personIdProvider.Value)!;
    }

    private void OnPersonIdChanged(Guid personId)
    {
        Value = _personStateStore.Person(personId)!;
    }

    private void OnPersonChanged(PersonReadDto person)
    {
        if (person.PersonId != _personIdProvider.Value)
            return;

        // Assigning alone notifies only when the new DTO is not Equal to the old one. The explicit
        // raise makes subscribers hear every store update for this person.
        Value = person;
        RaiseValueChanged();
    }

    private readonly PersonIdProvider _personIdProvider;
    private readonly PersonStateStore _personStateStore;
}
