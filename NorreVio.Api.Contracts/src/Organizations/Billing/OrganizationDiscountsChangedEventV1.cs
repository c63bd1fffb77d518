/*
 * Event announcing that one organization's discounts changed. It carries only the organization id,
 * so a consumer that needs the discounts has to look them up separately.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Billing;

public class OrganizationDiscountsChangedEventV1 : IEvent, IRegardingOrganization
{
    protected OrganizationDiscountsChangedEventV1()
    {
    } // Deserialization

    public OrganizationDiscountsChangedEventV1(
        Guid organizationId
    )
    {
        OrganizationId = organizationId;
    }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}
