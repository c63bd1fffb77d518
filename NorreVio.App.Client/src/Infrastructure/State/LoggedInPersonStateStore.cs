/*
 * Tracks which person is signed in by reading the Sid claim when the base store signals sign-in,
 * and serves that person's profile from the shared PersonStateStore. Profile updates from the
 * person store are forwarded as LoggedInPersonChanged plus a state-changed notice, but only for
 * the signed-in person; updates for anyone else are dropped.
 */
using Microsoft.AspNetCore.Components.Authorization;
using NorreVio.Api.Contracts.Person;

namespace NorreVio.App.Client.Infrastructure.State;

public class LoggedInPersonStateStore : StateStoreBase
{
    public Guid LoggedInPersonId { get; private set; }

    public PersonReadDto? LoggedInPerson => _personStateStore.Person(LoggedInPersonId);

    public event Action<PersonReadDto>? LoggedInPersonChanged;

    private readonly AuthenticationStateProvider _authenticationStateProvider;
    private readonly PersonStateStore _personStateStore;

    public LoggedInPersonStateStore(StateStoreBaseArgs args, AuthenticationStateProvider authenticationStateProvider, PersonStateStore personStateStore)
        : base(args)
    {
        _authenticationStateProvider = authenticationStateProvider;
        _personStateStore = personStateStore;
        _personStateStore.PersonChanged += OnPersonChanged;
    }

    private void OnPersonChanged(PersonReadDto person)
    {
        if (person.PersonId != LoggedInPersonId)
            return;
        
        LoggedInPersonChanged?.Invoke(LoggedInPerson!);
        RaiseStateHasChanged();
    }

    protected override async Task OnSignedIn(CancellationToken cancellationToken)
    {
        var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
        // Single throws if the user has no Sid claim or has more than one, so OnSignedIn then ends
        // with an exception.
        var userIdClaim = authState.User.Claims.Single(c =>
            c.Type ==
            ClaimTypes.Sid);
        var userId = userIdClaim.Value;
        // Guid.Parse throws when the claim value is not a GUID.
        LoggedInPersonId = Guid.Parse(userId);

        // The profile may have arrived before the id was known, when its PersonChanged was ignored;
        // BumpPeople asks only for people not yet held, so nothing would raise it again.
        if (LoggedInPerson != null)
            OnPersonChanged(LoggedInPerson);
        
        _personStateStore.BumpPeople([ LoggedInPersonId ]);
    }

    protected override async Task OnSignedOut(CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        // After sign-out, OnPersonChanged forwards only a person whose id is Guid.Empty.
        LoggedInPersonId = Guid.Empty;
    }
}
