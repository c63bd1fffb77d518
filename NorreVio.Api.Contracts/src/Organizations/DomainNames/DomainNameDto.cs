/*
 * Describes one claimed domain name as an id plus its DNS domain text, and is the element type of
 * FetchDomainNamesResponseV1.Domains; its constructor rejects a null domain.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.DomainNames;

public class DomainNameDto
{
    protected DomainNameDto()
    {
    } // Deserialization

    public DomainNameDto(Guid id, string dnsDomain)
    {
        if (dnsDomain == null)
            throw new ArgumentNullException(nameof(dnsDomain), "[NullGuard] dnsDomain is null.");

        Id = id;
        DnsDomain = dnsDomain;
    }

    [Required, NotDefault]
    public Guid Id { get; set; }

    [Required]
    public string DnsDomain { get; set; }
}
