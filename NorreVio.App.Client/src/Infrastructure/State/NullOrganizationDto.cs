/*
 * Placeholder organization shown while the real one loads: it keeps the requested id, shows a
 * "Loading..." name, and has empty ids and no subscriptions or domain names.
 */
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.DomainNames;
using NorreVio.Api.Contracts.Plans;

namespace NorreVio.App.Client.Infrastructure.State;

public class NullOrganizationDto : OrganizationReadDto
{
    public NullOrganizationDto(Guid organizationId) : base(
        organizationId,
        "Loading...",
        Guid.Empty,
        "contact@example.com",
        Guid.Empty,
        Array.Empty<SubscriptionDto>(),
        Array.Empty<DomainNameDto>())
    {
    }
}
