using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Plans;

/// <summary>
/// Price built up through ascending tiers.
/// </summary>
public class TieredBillingSchemeDto : BillingSchemeDto
{
    protected TieredBillingSchemeDto()
    {
    }

    public TieredBillingSchemeDto(
        Currency currency,
        TierDto[] tiers
    ) : base(currency)
    {
        // An empty array is allowed here, since nothing checks the number of tiers.
        Tiers = tiers ?? throw new ArgumentNullException(nameof(tiers));
    }

    /// <summary>
    /// The tiers a usage's cost is accumulated through, in ascending order.
    /// </summary>
    [Required]
    public TierDto[] Tiers { get; set; }
}
