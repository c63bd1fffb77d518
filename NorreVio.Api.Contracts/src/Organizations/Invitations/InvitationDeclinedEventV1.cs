/*
 * Event recording that a person declined an invitation into an organization, carrying the
 * invitation, person and organization ids.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Invitations;

public class InvitationDeclinedEventV1 : IEvent, IRegardingPerson, IRegardingOrganization
{
    protected InvitationDeclinedEventV1()
    {
    } // Deserialization

    /// <summary>
    /// The parameters run invitationId, personId, organizationId, unlike the property order below;
    /// with three Guids, a swapped argument compiles silently.
    /// </summary>
    public InvitationDeclinedEventV1(
        Guid invitationId,
        Guid personId,
        Guid organizationId
    )
    {
        InvitationId = invitationId;
        PersonId = personId;
        OrganizationId = organizationId;
    }

    [Required, NotDefault]
    public Guid InvitationId { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }

    [Required, NotDefault]
    public Guid PersonId { get; set; }
}
