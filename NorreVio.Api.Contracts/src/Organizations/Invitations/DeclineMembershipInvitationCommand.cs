/*
 * Defines the command that declines an invitation named only by its id in the route, and its empty
 * reply. It carries no organization id and so does not implement IRegardingOrganization.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Invitations;

public class DeclineMembershipInvitationCommandV1
    : ICommand<DeclineMembershipInvitationCommandV1, DeclineMembershipInvitationResponseV1>
{
    public const string RouteTemplate = "api/organizations/invitations/{invitationId}/decline/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected DeclineMembershipInvitationCommandV1()
    {
    } // Deserialization

    public DeclineMembershipInvitationCommandV1(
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

public class DeclineMembershipInvitationResponseV1 : IResponse
{
    public DeclineMembershipInvitationResponseV1()
    {
    } // Deserialization
}
