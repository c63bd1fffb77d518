/*
 * Defines the command that moves an organization to the plan named by PlanId, and its empty reply.
 * Both ids are Guids, so the constructor has no null guard and stores them as given.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Billing;

public class ChangePlanCommandV1
    : ICommand<ChangePlanCommandV1, ChangePlanResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/billing/change-plan/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected ChangePlanCommandV1()
    {
    } // Deserialization

    public ChangePlanCommandV1(Guid organizationId, Guid planId)
    {
        OrganizationId = organizationId;
        PlanId = planId;
    }

    /// <summary>
    /// Required on its own never fails for a non-nullable Guid, because a value type cannot be
    /// null.
    /// </summary>
    [Required, NotDefault]
    public Guid PlanId { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class ChangePlanResponseV1 : IResponse
{
    public ChangePlanResponseV1()
    {
    } // Deserialization
}
