/*
 * Extends the organization edit model with a required, non-default template id that lives on this
 * model itself rather than in the wrapped DTO.
 */
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Validation;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Organizations;

public class OrganizationCreateModel : OrganizationEditModel
{
    public OrganizationCreateModel(OrganizationCreateDto organizationDto) : base(organizationDto)
    {
    }

    [Required, NotDefault]
    public Guid DefaultTemplateId { get; set; }
}
