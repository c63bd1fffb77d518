/*
 * Models the full organization as read back from the API, extending the update shape. The
 * inheritance chain runs from the create contract through the update contract, which adds the id,
 * to this read contract, which adds contact details, terms acceptance, flags, domain names,
 * subscriptions and field defaults. The array properties start out empty, so an instance made
 * without arguments exposes zero-length arrays rather than null.
 */
using NorreVio.Api.Contracts.Organizations.DomainNames;
using NorreVio.Api.Contracts.Organizations.FieldDefaults;
using NorreVio.Api.Contracts.Plans;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations;

public class OrganizationReadDto : OrganizationUpdateDto
{
    protected OrganizationReadDto()
    {
    }

    /// <summary>
    /// Protected, so only subclasses or deserialization can use it; name is null-checked by the
    /// base constructors, but emailAddress and the two arrays are assigned without checks, so a
    /// null passed here replaces the empty-array defaults.
    /// </summary>
    protected OrganizationReadDto(Guid id, string name, Guid billingContactId, string emailAddress,
        Guid defaultTemplateId, SubscriptionDto[] activeSubscriptions, DomainNameDto[] domainNames)
        : base(id, name, billingContactId)
    {
        EmailAddress = emailAddress;
        DefaultTemplateId = defaultTemplateId;
        ActiveSubscriptions = activeSubscriptions;
        DomainNames = domainNames;
    }

    [Required]
    [NotDefault]
    public Guid DefaultTemplateId { get; set; }

    [Required]
    [EmailAddress]
    public string EmailAddress { get; set; } = null!;

    /// <summary>
    /// WebSiteUrl, PhoneNumber, AcceptedTermsAt, AcceptedByPersonId and the two flags are never set
    /// by the constructor and keep their default values unless assigned afterwards.
    /// </summary>
    [Optional]
    public Uri? WebSiteUrl { get; set; }

    [Optional]
    [Phone]
    public string? PhoneNumber { get; set; }

    [Optional]
    public Instant? AcceptedTermsAt { get; set; }

    [Optional]
    public Guid? AcceptedByPersonId { get; set; }

    [Required]
    public bool IsComplimentary { get; set; }

    [Required]
    public bool IsPersonal { get; set; }

    [Required]
    public DomainNameDto[] DomainNames { get; set; } = [];

    [Required]
    public SubscriptionDto[] ActiveSubscriptions { get; set; } = [];

    /// <summary>
    /// No constructor parameter feeds this, so it stays an empty array unless set through the
    /// property.
    /// </summary>
    [Required]
    public FieldDefaultDto[] FieldDefaults { get; set; } = [];
}
