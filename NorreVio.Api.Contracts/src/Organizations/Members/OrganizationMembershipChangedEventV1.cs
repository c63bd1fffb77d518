/*
 * Event announcing a changed organization membership. It carries the whole
 * OrganizationMembershipDto and exposes that membership's organization and person ids through
 * computed properties.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Members;

public class OrganizationMembershipChangedEventV1 : IEvent, IRegardingOrganization, IRegardingPerson
{
    protected OrganizationMembershipChangedEventV1()
    {
    } // Deserialization

    public OrganizationMembershipChangedEventV1(
        Person.Organizations.OrganizationMembershipDto membership
    )
    {
        if (membership == null)
            throw new ArgumentNullException(nameof(membership), "[NullGuard] membership is null.");

        Membership = membership;
    }

    [Required]
    public Person.Organizations.OrganizationMembershipDto Membership { get; set; }

    /// <summary>
    /// Both ids are read through Membership, so they always match it and cannot be set on their
    /// own; they can only be read once Membership has been set.
    /// </summary>
    [Computed]
    public Guid OrganizationId => Membership.OrganizationId;

    [Computed]
    public Guid PersonId => Membership.PersonId;
}
