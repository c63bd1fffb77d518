/*
 * Event carrying a custom template, with the template's owner id exposed as OrganizationId.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Templates;

public class CustomTemplateCreatedEventV1 : IEvent, IRegardingOrganization
{
    protected CustomTemplateCreatedEventV1()
    {
    }

    public CustomTemplateCreatedEventV1(CustomTemplateDto template)
    {
        Template = template ?? throw new ArgumentNullException(nameof(template));
    }

    [Required]
    public CustomTemplateDto Template { get; set; }

    /// <summary>
    /// Computed always reports valid, so this derived id is not checked for Guid.Empty here, unlike
    /// in CustomTemplateChangedEventV1.
    /// </summary>
    [Computed]
    public Guid OrganizationId => Template.OwnerId;
}
