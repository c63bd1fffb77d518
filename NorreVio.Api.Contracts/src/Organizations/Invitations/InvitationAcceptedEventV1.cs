/*
 * Event recording that a person accepted an invitation into an organization, carrying the
 * invitation, person and organization ids.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Invitations;

public class InvitationAcceptedEventV1 : IEvent, IRegardingPerson, IRegardingOrganization
{
    protected InvitationAcceptedEventV1()
    {
    } // Deserialization

    /// <summary>
    /// The parameters run invitationId, personId, organizationId, unlike the property order below;
    /// with three Guids, a swapped argument compiles silently.
    /// </summary>
    public InvitationAcceptedEventV1(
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
