/*
 * Defines the command that invites someone by email address into an organization with a given
 * role, and the reply that returns the id of the created invitation.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Invitations;

public class InviteMemberCommandV1
    : ICommand<InviteMemberCommandV1, InviteMemberResponseV1>,
        IRegardingOrganization
{
    /// <summary>
    /// Unlike the other organization routes here, this template has no {organizationId}
    /// placeholder, so the organization id is not part of the path.
    /// </summary>
    public const string RouteTemplate = "api/organizations/invitations/invite/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected InviteMemberCommandV1()
    {
    } // Deserialization

    public InviteMemberCommandV1(
        Guid organizationId,
        string emailAddress,
        OrganizationMembershipRole role
    )
    {
        // The constructor checks only for null; the EmailAddress attribute's format check applies
        // only when the object is validated.
        if (emailAddress == null)
            throw new ArgumentNullException(nameof(emailAddress), "[NullGuard] emailAddress is null.");

        OrganizationId = organizationId;
        EmailAddress = emailAddress;
        Role = role;
    }

    [Required, EmailAddress]
    public string EmailAddress { get; set; }

    /// <summary>
    /// Required never fails for an enum value type, so any role value passes this check.
    /// </summary>
    [Required]
    public OrganizationMembershipRole Role { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class InviteMemberResponseV1 : IResponse
{
    protected InviteMemberResponseV1()
    {
    } // Deserialization

    public InviteMemberResponseV1(
        Guid invitationId
    )
    {
        InvitationId = invitationId;
    }

    [Required, NotDefault]
    public Guid InvitationId { get; set; }
}
