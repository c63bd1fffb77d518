/*
 * Derives the notification count from the invitation store's pending invitations and re-raises
 * that store's state-changed event as its own, so listeners refresh whenever invitations change;
 * sign-in and sign-out need no work here.
 */
namespace NorreVio.App.Client.Infrastructure.State;

public class NotificationsStateStore : StateStoreBase
{
    private readonly InvitationsStateStore _invitationsStateStore;

    public NotificationsStateStore(InvitationsStateStore invitationsStateStore, StateStoreBaseArgs args)
        : base(args)
    {
        _invitationsStateStore = invitationsStateStore;
        // The second lambda removes the handler that the first one adds.
        DoNowThen.UndoOnDispose(
            () => _invitationsStateStore.StateHasChanged += RaiseStateHasChanged,
            () => _invitationsStateStore.StateHasChanged -= RaiseStateHasChanged);
    }

    public int NotificationCount => _invitationsStateStore.PendingInvitations.Count;

    protected override async Task OnSignedIn(CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
    }

    protected override async Task OnSignedOut(CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
    }


}
