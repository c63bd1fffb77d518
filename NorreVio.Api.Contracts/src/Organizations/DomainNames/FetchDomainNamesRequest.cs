/*
 * Defines the query for all domain names of one organization, and the reply that returns them as
 * an array of DomainNameDto.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.DomainNames;

public class FetchDomainNamesRequestV1
    : IRequest<FetchDomainNamesRequestV1, FetchDomainNamesResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/domain-names/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected FetchDomainNamesRequestV1()
    {
    } // Deserialization

    public FetchDomainNamesRequestV1(Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class FetchDomainNamesResponseV1 : IResponse
{
    protected FetchDomainNamesResponseV1()
    {
    } // Deserialization

    public FetchDomainNamesResponseV1(DomainNameDto[] domains)
    {
        // A null array is rejected but an empty one is accepted, which stands for an organization
        // with no domains. The array is kept by reference, not copied, so later changes by the
        // caller show in Domains.
        if (domains == null)
            throw new ArgumentNullException(nameof(domains), "[NullGuard] domains is null.");

        Domains = domains;
    }

    [Required]
    public DomainNameDto[] Domains { get; set; }
}
