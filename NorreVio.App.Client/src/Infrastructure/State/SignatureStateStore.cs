/*
 * Keeps an in-memory map of signatures keyed by signature id and tracks which people have had
 * their signatures loaded. Loading is driven by PersonStateStore: each PersonArrived starts a
 * background fetch of that person's signatures, which replaces the person's set. Pushed create,
 * change and delete events then keep the map current. Listeners get SignatureArrived,
 * SignatureChanged and SignatureDeparted per signature plus the base StateHasChanged, and sign-out
 * empties both the map and the loaded set.
 */
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.Common.ExtensionMethods;
using System.Collections.Concurrent;

namespace NorreVio.App.Client.Infrastructure.State;

public class SignatureStateStore :
    StateStoreBase,
    IObserveEvent<SignatureCreatedEventV1>,
    IObserveEvent<SignatureChangedEventV1>,
    IObserveEvent<SignatureDeletedEventV1>
{
    private readonly IApiClient _apiClient;

    public SignatureDelegate? SignatureArrived;
    public SignatureDelegate? SignatureChanged;
    public SignatureDelegate? SignatureDeparted;

    private readonly ConcurrentDictionary<Guid, SignatureReadDto> _signatures = new();

    public SignatureStateStore(IApiClient apiClient, StateStoreBaseArgs args, PersonStateStore personStateStore) : base(args)
    {
        _apiClient = apiClient;

        // The handler is attached now and detached when the base class disposes DoNowThen.
        DoNowThen.UndoOnDispose(
            () =>
            {
                personStateStore.PersonArrived += OnPersonArrived;
            },
            () =>
            {
                personStateStore.PersonArrived -= OnPersonArrived;
            });
    }

    public IReadOnlyCollection<SignatureReadDto> Signatures
    {
        get => _signatures.Values.ToArray();
    }

    public async Task Apply(SignatureChangedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;

        Apply(e.Signature);
    }

    public async Task Apply(SignatureCreatedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;

        Apply(e.Signature);
    }

    public async Task Apply(SignatureDeletedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;

        if (!_signatures.TryRemove(e.SignatureId, out var signature))
        {
            return;
        }

        // A removal raises SignatureChanged before SignatureDeparted, the same order the refresh
        // path uses.
        SignatureChanged?.Invoke(signature);
        SignatureDeparted?.Invoke(signature);

        RaiseStateHasChanged();
    }

    /// <summary>
    /// Person ids whose signatures came back from at least one fetch; an empty answer still counts
    /// as loaded.
    /// </summary>
    private readonly ConcurrentSet<Guid> _loadedPersonIds = new();

    public bool HasLoadedSignaturesFor(Guid personId)
    {
        return _loadedPersonIds.Contains(personId);
    }

    public IReadOnlyCollection<SignatureReadDto> ForPerson(Guid personId)
    {
        return Signatures.Where(s => s.PersonId == personId).ToArray();
    }

    private void Apply(params SignatureReadDto[] signatures)
    {
        // As in PersonStateStore, a new id gets SignatureArrived in this pass and SignatureChanged
        // in the next.
        signatures
            .Where(s => !_signatures.ContainsKey(s.Id))
            .ToArray()
            .Do(s => _signatures[s.Id] = s)
            .Do(s => SignatureArrived?.Invoke(s))
            .Done();

        signatures
            .Do(s => _signatures[s.Id] = s)
            .Do(s => SignatureChanged?.Invoke(s))
            .Done();
        RaiseStateHasChanged();
    }

    private async Task RefreshSignatures(Guid personId, CancellationToken cancellationToken)
    {
        var response = await _apiClient.Request(new FetchSignaturesRequestV1(personId), cancellationToken);
        var oldIds = ForPerson(personId).Select(s => s.Id);
        var newIds = response.Signatures.Select(s => s.Id);
        // Signatures held for the person but absent from the answer are dropped: with old {A, B}
        // and new {B, C}, A departs, B changes, and C arrives and then changes.
        foreach (var id in oldIds.Except(newIds).ToArray())
        {
            _signatures.TryRemove(id, out var removed);
            if (removed != null)
            {
                SignatureChanged?.Invoke(removed);
                SignatureDeparted?.Invoke(removed);
            }
        }
        // The person is marked loaded before the new signatures are applied.
        _loadedPersonIds.Add(personId);
        Apply(response.Signatures);
    }

    private void OnPersonArrived(PersonReadDto person)
    {
        // Runs detached with no cancellation, and an exception from the fetch is not observed
        // here.
        _ = Task.Run(() => RefreshSignatures(person.PersonId, CancellationToken.None));
    }

    protected override async Task OnSignedIn(CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
    }

    protected override async Task OnSignedOut(CancellationToken cancellationToken)
    {
        await Task.CompletedTask;

        _signatures.Clear();
        _loadedPersonIds.Clear();
    }

    public SignatureReadDto? Signature(Guid personId, Guid signatureId)
    {
        // A signature that exists under a different person is returned as null.
        if (_signatures.TryGetValue(signatureId, out var found) && found.PersonId == personId)
        {
            return found;
        }

        return null;
    }
}
