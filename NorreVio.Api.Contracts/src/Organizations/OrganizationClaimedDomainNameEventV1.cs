/*
 * Event raised when an organization claims a domain name, pairing the organization's id with the
 * claimed domain name.
 */
using NorreVio.Api.Contracts.Organizations.DomainNames;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations;

public class OrganizationClaimedDomainNameEventV1 : IEvent, IRegardingOrganization
{
    protected OrganizationClaimedDomainNameEventV1()
    {
    }

    /// <summary>
    /// Only domainName is null-checked; organizationId is stored as given, so Guid.Empty gets
    /// through this constructor.
    /// </summary>
    public OrganizationClaimedDomainNameEventV1(Guid organizationId, DomainNameDto domainName)
    {
        if (domainName == null)
        {
            throw new ArgumentNullException(nameof(domainName), "[NullGuard] domainName is null.");
        }

        OrganizationId = organizationId;
        DomainName = domainName;
    }

    /// <summary>
    /// Unlike the organization events that carry an OrganizationReadDto, this event stores its id
    /// directly instead of deriving it.
    /// </summary>
    [Required]
    public DomainNameDto DomainName { get; set; } = null!;

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
