/*
 * Specializes the organization-changed event for plan changes; it adds no members, so it carries
 * the same snapshot and computed id as its base.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations;

public class OrganizationPlanChangedEventV1 : OrganizationChangedEventV1
{
    protected OrganizationPlanChangedEventV1()
    {
    }

    public OrganizationPlanChangedEventV1(OrganizationReadDto organization) : base(organization)
    {
        if (organization == null)
        {
            throw new ArgumentNullException(nameof(organization), "[NullGuard] organization is null.");
        }
    }
}
