/*
 * Defines the command that claims a DNS domain for an organization, and the reply that returns a
 * Guid id for the claimed domain. The organization id travels in the route template and the domain
 * text in the command.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.DomainNames;

public class ClaimDomainNameCommandV1
    : ICommand<ClaimDomainNameCommandV1, ClaimDomainNameResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/domain-names/claim/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected ClaimDomainNameCommandV1()
    {
    } // Deserialization

    public ClaimDomainNameCommandV1(Guid organizationId, string dnsDomain)
    {
        // Only null is rejected; the domain text is stored as passed, with no trimming, case
        // change or format check here, and Required later rejects an empty or blank string.
        if (dnsDomain == null)
            throw new ArgumentNullException(nameof(dnsDomain), "[NullGuard] dnsDomain is null.");

        OrganizationId = organizationId;
        DnsDomain = dnsDomain;
    }

    [Required]
    public string DnsDomain { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class ClaimDomainNameResponseV1 : IResponse
{
    protected ClaimDomainNameResponseV1()
    {
    } // Deserialization

    public ClaimDomainNameResponseV1(
        Guid domainNameId
    )
    {
        DomainNameId = domainNameId;
    }

    /// <summary>
    /// The Required attribute here can never fail on its own, as a Guid is a value type and is
    /// never null.
    /// </summary>
    [Required, NotDefault]
    public Guid DomainNameId { get; set; }
}
