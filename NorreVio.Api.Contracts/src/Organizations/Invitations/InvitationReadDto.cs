/*
 * Describes an invitation for display: its id, the inviting organization's id and name, the
 * offered role, and the text naming who issued it. InvitationIssuedEventV1 carries it whole.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Invitations;

public class InvitationReadDto
{
    protected InvitationReadDto()
    {
    } // Deserialization

    public InvitationReadDto(
        Guid id,
        Guid organizationId,
        string organizationName,
        OrganizationMembershipRole role,
        string invitedBy
    )
    {
        // The two string checks run in order, so if organizationName and invitedBy are both null,
        // the exception names organizationName.
        if (organizationName == null)
            throw new ArgumentNullException(nameof(organizationName), "[NullGuard] organizationName is null.");
        if (invitedBy == null)
            throw new ArgumentNullException(nameof(invitedBy), "[NullGuard] invitedBy is null.");

        Id = id;
        OrganizationId = organizationId;
        OrganizationName = organizationName;
        Role = role;
        InvitedBy = invitedBy;
    }

    [Required, NotDefault]
    public Guid Id { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }

    [Required]
    public string OrganizationName { get; set; }

    /// <summary>
    /// Required never fails for an enum, which is a value type, so any OrganizationMembershipRole
    /// value passes this check.
    /// </summary>
    [Required]
    public OrganizationMembershipRole Role { get; set; }

    [Required]
    public string InvitedBy { get; set; }
}
