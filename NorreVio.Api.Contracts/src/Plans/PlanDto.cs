/*
 * Describes one plan: its id, name, description and billing scheme, whether it is available, and
 * how many active users, custom domains and custom templates it allows.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Plans;

public class PlanDto
{
    protected PlanDto()
    {
    }

    /// <summary>
    /// Null-checks the strings and the billing scheme. The id and counts are stored as given, which
    /// leaves Guid.Empty to the NotDefault check on Id.
    /// </summary>
    public PlanDto(
        Guid id,
        string name,
        string description,
        BillingSchemeDto billingScheme,
        bool isAvailable,
        int allowsActiveUsers,
        int allowsCustomDomains,
        int allowsCustomTemplates
    )
    {
        Id = id;
        Name = name ?? throw new ArgumentNullException(nameof(name));
        Description = description ?? throw new ArgumentNullException(nameof(description));
        BillingScheme = billingScheme ?? throw new ArgumentNullException(nameof(billingScheme));
        IsAvailable = isAvailable;
        AllowsActiveUsers = allowsActiveUsers;
        AllowsCustomDomains = allowsCustomDomains;
        AllowsCustomTemplates = allowsCustomTemplates;
    }

    [Required]
    [NotDefault]
    public Guid Id { get; set; }

    [Required]
    public string Name { get; set; }

    [Required]
    public string Description { get; set; }

    /// <summary>
    /// Typed as the abstract base, so it holds a derived scheme such as FlatRateBillingSchemeDto or
    /// TieredBillingSchemeDto.
    /// </summary>
    [Required]
    public BillingSchemeDto BillingScheme { get; set; }

    /// <summary>
    /// Whether the plan may currently be subscribed to.
    /// </summary>
    [Required]
    public bool IsAvailable { get; set; }

    /// <summary>
    /// [Required] on an int never fails, because an int cannot be null, so zero passes.
    /// </summary>
    [Required]
    public int AllowsActiveUsers { get; set; }

    [Required]
    public int AllowsCustomDomains { get; set; }

    [Required]
    public int AllowsCustomTemplates { get; set; }
}
