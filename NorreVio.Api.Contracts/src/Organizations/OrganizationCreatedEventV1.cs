/*
 * Event announcing a new organization with its full snapshot; the id is computed from that
 * snapshot.
 */
using NorreVio.Api.Contracts.Validation;
using Newtonsoft.Json;

namespace NorreVio.Api.Contracts.Organizations;

public class OrganizationCreatedEventV1 : IEvent, IRegardingOrganization
{
    protected OrganizationCreatedEventV1()
    {
    }

    public OrganizationCreatedEventV1(OrganizationReadDto organization)
    {
        if (organization == null)
        {
            throw new ArgumentNullException(nameof(organization), "[NullGuard] organization is null.");
        }

        Organization = organization;
    }

    [Required]
    public OrganizationReadDto Organization { get; set; } = null!;

    /// <summary>
    /// JsonIgnore makes Newtonsoft.Json leave this out of the serialized event, so Organization.Id
    /// is the only copy of the id that is written.
    /// </summary>
    [Computed]
    [JsonIgnore]
    public Guid OrganizationId => Organization.Id;
}
