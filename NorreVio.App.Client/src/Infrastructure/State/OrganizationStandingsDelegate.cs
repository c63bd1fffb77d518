/*
 * Callback signature carrying an organization id, its plan usage and a decimal standing.
 */
namespace NorreVio.App.Client.Infrastructure.State;

public delegate void OrganizationStandingsDelegate(Guid organizationId, PlanUsageDto planUsage, decimal standing);
