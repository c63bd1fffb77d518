namespace NorreVio.Api.Contracts.Plans;

/// <summary>
/// Plans the client may rely on being present.
/// </summary>
public static class WellKnownPlans
{
    /// <summary>
    /// The identifier of the free plan.
    /// </summary>
    public static readonly Guid FreePlanId = Guid.Parse("3e3a1a51-2f6e-4f9f-9b1a-f3ee00000001");
}
