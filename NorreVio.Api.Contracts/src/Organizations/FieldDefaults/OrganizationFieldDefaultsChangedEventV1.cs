/*
 * Event announcing that one organization's field defaults changed. It carries only the
 * organization id, so a consumer that needs the new defaults has to obtain them separately.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.FieldDefaults;

public class OrganizationFieldDefaultsChangedEventV1 : IEvent, IRegardingOrganization
{
    protected OrganizationFieldDefaultsChangedEventV1()
    {
    } // Deserialization

    public OrganizationFieldDefaultsChangedEventV1(
        Guid organizationId
    )
    {
        OrganizationId = organizationId;
    }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}
