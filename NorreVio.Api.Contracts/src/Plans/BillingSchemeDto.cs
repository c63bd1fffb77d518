/*
 * Abstract base for billing schemes, holding the currency that every derived scheme carries.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Plans;

public abstract class BillingSchemeDto
{
    protected BillingSchemeDto()
    {
    }

    protected BillingSchemeDto(
        Currency currency)
    {
        Currency = currency;
    }

    [Required]
    public Currency Currency { get; set; }
}
