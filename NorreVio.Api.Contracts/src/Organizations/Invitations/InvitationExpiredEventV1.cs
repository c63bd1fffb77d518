/*
 * Event recording that an invitation expired, with the invitation and organization ids but no
 * person id. Unlike the accepted and declined events, it does not implement IRegardingPerson.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Invitations;

public class InvitationExpiredEventV1 : IEvent, IRegardingOrganization
{
    protected InvitationExpiredEventV1()
    {
    } // Deserialization

    public InvitationExpiredEventV1(
        Guid invitationId,
        Guid organizationId
    )
    {
        InvitationId = invitationId;
        OrganizationId = organizationId;
    }

    [Required, NotDefault]
    public Guid InvitationId { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}
