/*
 * A parameterless GET contract: its fixed route and HTTP method are static members, and the
 * request is paired with PendingInvitationsResponseV1.
 */
namespace NorreVio.Api.Contracts.Person.Invitations;

/// <summary>
/// Lists the caller's pending invitations.
/// </summary>
public class PendingInvitationsRequestV1 :
    IRequest<PendingInvitationsRequestV1, PendingInvitationsResponseV1>
{
    public const string RouteTemplate = "api/person/invitations/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    public PendingInvitationsRequestV1()
    {
    }
}
