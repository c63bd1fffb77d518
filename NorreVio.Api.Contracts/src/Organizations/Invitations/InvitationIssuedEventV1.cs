/*
 * Event announcing a newly issued invitation, carrying the whole InvitationReadDto rather than
 * separate ids.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Invitations;

public class InvitationIssuedEventV1 : IEvent, IRegardingOrganization
{
    protected InvitationIssuedEventV1()
    {
    } // Deserialization

    public InvitationIssuedEventV1(
        InvitationReadDto invitation
    )
    {
        if (invitation == null)
            throw new ArgumentNullException(nameof(invitation), "[NullGuard] invitation is null.");

        Invitation = invitation;
    }

    [Required]
    public InvitationReadDto Invitation { get; set; }

    /// <summary>
    /// Read through Invitation, so it is never stored on its own and can only be read once
    /// Invitation has been set.
    /// </summary>
    [Computed]
    public Guid OrganizationId => Invitation.OrganizationId;
}
