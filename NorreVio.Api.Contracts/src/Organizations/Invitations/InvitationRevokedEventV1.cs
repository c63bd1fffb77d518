/*
 * Event recording that an invitation was revoked, with the invitation and organization ids and a
 * reason text.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Invitations;

public class InvitationRevokedEventV1 : IEvent, IRegardingOrganization
{
    protected InvitationRevokedEventV1()
    {
    } // Deserialization

    public InvitationRevokedEventV1(
        Guid invitationId,
        Guid organizationId,
        string reason
    )
    {
        // Only null is rejected, so an empty reason gets past the constructor, though Required
        // rejects an empty or blank string when the object is validated.
        if (reason == null)
            throw new ArgumentNullException(nameof(reason), "[NullGuard] reason is null.");

        InvitationId = invitationId;
        OrganizationId = organizationId;
        Reason = reason;
    }

    [Required, NotDefault]
    public Guid InvitationId { get; set; }

    [Required]
    public string Reason { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}
