/*
 * Defines the command that accepts an invitation named only by its id in the route, and its empty
 * reply. It carries no organization id and so does not implement IRegardingOrganization.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Invitations;

public class AcceptMembershipInvitationCommandV1
    : ICommand<AcceptMembershipInvitationCommandV1, AcceptMembershipInvitationResponseV1>
{
    public const string RouteTemplate = "api/organizations/invitations/{invitationId}/accept/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected AcceptMembershipInvitationCommandV1()
    {
    } // Deserialization

    public AcceptMembershipInvitationCommandV1(
        Guid invitationId
    )
    {
        InvitationId = invitationId;
    }

    /// <summary>
    /// Required alone never fails for a non-nullable Guid, since a value type is never null.
    /// </summary>
    [Required, NotDefault]
    public Guid InvitationId { get; set; }
}

public class AcceptMembershipInvitationResponseV1 : IResponse
{
    public AcceptMembershipInvitationResponseV1()
    {
    } // Deserialization
}
