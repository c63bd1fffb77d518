/*
 * Keeps the signed-in user's pending invitations in memory. It reloads the full list from the API
 * when any of five invitation events is applied, after the user accepts or declines an invitation,
 * and right after sign-in. Each reload replaces PendingInvitations and raises a state-change
 * notification. Sign-out cancels the sign-in load and empties the list.
 */
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations.Invitations;
using NorreVio.Api.Contracts.Person.Invitations;
using NorreVio.App.Client.Infrastructure.Messaging;

namespace NorreVio.App.Client.Infrastructure.State;

public class InvitationsStateStore : StateStoreBase,
  IObserveEvent<InvitationIssuedEventV1>,
  IObserveEvent<InvitationAcceptedEventV1>,
  IObserveEvent<InvitationDeclinedEventV1>,
  IObserveEvent<InvitationRevokedEventV1>,
  IObserveEvent<InvitationExpiredEventV1>
{
  private readonly IApiClient _apiClient;
  /// <summary>
  /// A new source is created at each sign-in. Only the sign-in load uses its token.
  /// </summary>
  private CancellationTokenSource _signedIn = new();

  public IReadOnlyCollection<InvitationReadDto> PendingInvitations { get; private set; } = Array.Empty<InvitationReadDto>();

  public InvitationsStateStore(StateStoreBaseArgs args, IApiClient apiClient) : base(args)
  {
    _apiClient = apiClient;
  }

  /// <summary>
  /// Every event type triggers the same full reload; the event's contents are not read.
  /// </summary>
  public async Task Apply(InvitationAcceptedEventV1 e, CancellationToken cancellationToken) =>
    await RefreshPendingInvitations(cancellationToken);

  public async Task Apply(InvitationDeclinedEventV1 e, CancellationToken cancellationToken) =>
    await RefreshPendingInvitations(cancellationToken);

  public async Task Apply(InvitationExpiredEventV1 e, CancellationToken cancellationToken) =>
    await RefreshPendingInvitations(cancellationToken);

  public async Task Apply(InvitationIssuedEventV1 e, CancellationToken cancellationToken) =>
    await RefreshPendingInvitations(cancellationToken);

  public async Task Apply(InvitationRevokedEventV1 e, CancellationToken cancellationToken) =>
    await RefreshPendingInvitations(cancellationToken);

  protected override async Task OnSignedIn(CancellationToken cancellationToken)
  {
    await Task.CompletedTask;
    // The first load runs in the background so sign-in is not held up; its exceptions are not
    // observed. Sign-out cancels it, so a late answer cannot bring the list back.
    var signedIn = _signedIn = new CancellationTokenSource();
    Task.Run(async () => await RefreshPendingInvitations(signedIn.Token));
  }

  protected override async Task OnSignedOut(CancellationToken cancellationToken)
  {
    await Task.CompletedTask;
    // This cancels only the sign-in load. Refreshes from events or user actions run on the
    // caller's tokens.
    _signedIn.Cancel();
    PendingInvitations = Array.Empty<InvitationReadDto>();
  }

  public async Task AcceptInvitation(InvitationReadDto invitation, CancellationToken cancellationToken)
  {
    // The list is reloaded instead of edited locally, so after the command it matches the server.
    await _apiClient.Do(new AcceptMembershipInvitationCommandV1(invitation.Id), cancellationToken);
    await RefreshPendingInvitations(cancellationToken);
  }

  public async Task DeclineInvitation(InvitationReadDto invitation, CancellationToken cancellationToken)
  {
    await _apiClient.Do(new DeclineMembershipInvitationCommandV1(invitation.Id), cancellationToken);
    await RefreshPendingInvitations(cancellationToken);
  }

  private async Task RefreshPendingInvitations(CancellationToken cancellationToken)
  {
    // If the request throws, the old list stays and no notification is raised.
    PendingInvitationsResponseV1 response = await _apiClient.Request(new PendingInvitationsRequestV1(), cancellationToken);
    PendingInvitations = response.Invitations;
    RaiseStateHasChanged();
  }
}
