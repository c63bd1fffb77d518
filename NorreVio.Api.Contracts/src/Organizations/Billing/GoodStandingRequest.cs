/*
 * Defines a GET query for an organization's billing standing. The reply pairs a decimal standing
 * with a PlanUsageDto that sets usage counts against their limits.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Billing;

public class GoodStandingRequestV1
    : IRequest<GoodStandingRequestV1, GoodStandingResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/billing/good-standing/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected GoodStandingRequestV1()
    {
    } // Deserialization

    public GoodStandingRequestV1(Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class GoodStandingResponseV1 : IResponse
{
    protected GoodStandingResponseV1()
    {
    } // Deserialization

    public GoodStandingResponseV1(
        decimal standing,
        PlanUsageDto planUsage
    )
    {
        // Only planUsage is null-checked; standing is a decimal value type and is stored
        // unchanged, with no range applied.
        if (planUsage == null)
            throw new ArgumentNullException(nameof(planUsage), "[NullGuard] planUsage is null.");

        Standing = standing;
        PlanUsage = planUsage;
    }

    /// <summary>
    /// Required never fails for a non-nullable decimal, so zero and negative standings pass this
    /// check.
    /// </summary>
    [Required]
    public decimal Standing { get; set; }

    [Required]
    public PlanUsageDto PlanUsage { get; set; }
}
