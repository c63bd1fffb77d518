/*
 * Pairs a plan id with the moment that plan takes effect.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Plans;

/// <summary>
/// The plan in effect from <see cref="EffectiveFrom" />.
/// </summary>
public class SubscriptionDto
{
    protected SubscriptionDto()
    {
    }

    public SubscriptionDto(Guid planId, DateTimeOffset effectiveFrom)
    {
        PlanId = planId;
        EffectiveFrom = effectiveFrom;
    }

    [Required]
    [NotDefault]
    public Guid PlanId { get; set; }

    /// <summary>
    /// NotDefault rejects default(DateTimeOffset), which is the minimum value at offset zero.
    /// [Required] alone would accept it.
    /// </summary>
    [Required]
    [NotDefault]
    public DateTimeOffset EffectiveFrom { get; set; }
}
