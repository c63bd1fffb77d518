using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Plans;

/// <summary>
/// One step of a tiered scheme: usage up to <see cref="UpTo" /> is charged the flat and
/// per-unit amounts; the step with a null <see cref="UpTo" /> is usage beyond the last one.
/// </summary>
public class TierDto
{
    /// <summary>
    /// Amounts are in minor units; either charge may be absent.
    /// </summary>
    protected TierDto()
    {
    }

    public TierDto(long? upTo, long? flatAmount, long? unitAmount)
    {
        UpTo = upTo;
        FlatAmount = flatAmount;
        UnitAmount = unitAmount;
    }

    /// <summary>
    /// The highest usage this step covers, or null for the last step.
    /// </summary>
    [Optional]
    public long? UpTo { get; set; }

    /// <summary>
    /// A flat charge for any use of this step, in minor units, or null if none.
    /// </summary>
    [Optional]
    public long? FlatAmount { get; set; }

    /// <summary>
    /// The charge per unit of use within this step, in minor units, or null if none.
    /// </summary>
    [Optional]
    public long? UnitAmount { get; set; }
}
