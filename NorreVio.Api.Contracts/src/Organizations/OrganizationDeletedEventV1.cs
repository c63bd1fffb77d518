/*
 * Event that records a deleted organization by id alone, since no snapshot is carried.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations;

public class OrganizationDeletedEventV1 : IEvent, IRegardingOrganization
{
    protected OrganizationDeletedEventV1()
    {
    }

    /// <summary>
    /// The id is stored as given; Guid.Empty is not rejected here.
    /// </summary>
    public OrganizationDeletedEventV1(Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
