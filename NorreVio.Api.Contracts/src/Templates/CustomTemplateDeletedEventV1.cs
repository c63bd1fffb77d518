/*
 * Event naming a custom template and its organization by id only, with no template record
 * attached.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Templates;

public class CustomTemplateDeletedEventV1 : IEvent, IRegardingOrganization
{
    protected CustomTemplateDeletedEventV1()
    {
    }

    /// <summary>
    /// Stores both ids unchecked; Guid.Empty in either one fails NotDefault validation.
    /// </summary>
    public CustomTemplateDeletedEventV1(Guid organizationId, Guid templateId)
    {
        OrganizationId = organizationId;
        TemplateId = templateId;
    }

    [Required]
    [NotDefault]
    public Guid TemplateId { get; set; }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
