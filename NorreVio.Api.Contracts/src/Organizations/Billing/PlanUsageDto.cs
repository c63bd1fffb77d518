/*
 * Carries three pairs of counts, each an actual figure beside its allowed limit, for active users,
 * custom domains and custom templates. GoodStandingResponseV1 returns it.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Organizations.Billing;

public class PlanUsageDto
{
    protected PlanUsageDto()
    {
    } // Deserialization

    /// <summary>
    /// Copies all six counts as given. Nothing checks that an actual count stays within its limit
    /// or that counts are non-negative, so 7 actual users against 5 allowed is stored unchanged.
    /// </summary>
    public PlanUsageDto(
        int actualActiveUsers,
        int allowedActiveUsers,
        int actualCustomDomains,
        int allowedCustomDomains,
        int actualCustomTemplates,
        int allowedCustomTemplates
    )
    {
        ActualActiveUsers = actualActiveUsers;
        AllowedActiveUsers = allowedActiveUsers;
        ActualCustomDomains = actualCustomDomains;
        AllowedCustomDomains = allowedCustomDomains;
        ActualCustomTemplates = actualCustomTemplates;
        AllowedCustomTemplates = allowedCustomTemplates;
    }

    /// <summary>
    /// Required cannot fail on a non-nullable int, so a count of zero passes validation.
    /// </summary>
    [Required]
    public int ActualActiveUsers { get; set; }

    [Required]
    public int AllowedActiveUsers { get; set; }

    [Required]
    public int ActualCustomDomains { get; set; }

    [Required]
    public int AllowedCustomDomains { get; set; }

    [Required]
    public int ActualCustomTemplates { get; set; }

    [Required]
    public int AllowedCustomTemplates { get; set; }
}
