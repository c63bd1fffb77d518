/*
 * Holds the fields a client supplies to create an organization; the update and read contracts
 * inherit from it and add to these fields.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations;

public class OrganizationCreateDto
{
    /// <summary>
    /// Public, unlike the protected parameterless constructors elsewhere here, so callers can build
    /// one with object initializers.
    /// </summary>
    public OrganizationCreateDto()
    {
    }

    /// <summary>
    /// Only name is null-checked; billingContactId is stored as given.
    /// </summary>
    public OrganizationCreateDto(string name, Guid billingContactId)
    {
        if (name == null)
        {
            throw new ArgumentNullException(nameof(name), "[NullGuard] name is null.");
        }

        Name = name;
        BillingContactId = billingContactId;
    }

    [Required]
    public string Name { get; set; } = null!;

    [Required]
    [NotDefault]
    public Guid BillingContactId { get; set; }

    /// <summary>
    /// LogoUrl and Location are left null by both constructors.
    /// </summary>
    [Optional]
    public Uri? LogoUrl { get; set; }

    [Optional]
    public string? Location { get; set; }
}
