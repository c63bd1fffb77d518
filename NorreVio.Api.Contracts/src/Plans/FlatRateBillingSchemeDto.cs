using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Plans;

/// <summary>
/// A single fixed monthly charge.
/// </summary>
public class FlatRateBillingSchemeDto : BillingSchemeDto
{
    protected FlatRateBillingSchemeDto()
    {
    }

    public FlatRateBillingSchemeDto(
        Currency currency,
        long amountPerMonth
    ) : base(currency)
    {
        // The amount is in minor units, so 299 with a two-place currency is 2.99.
        AmountPerMonth = amountPerMonth;
    }

    /// <summary>
    /// The recurring amount charged per month, in the currency's minor units (e.g. cents).
    /// </summary>
    [Required]
    public long AmountPerMonth { get; set; }
}
