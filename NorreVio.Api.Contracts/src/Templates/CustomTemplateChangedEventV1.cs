/*
 * Event carrying a custom template, with the template's owner id exposed as OrganizationId.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Templates;

public class CustomTemplateChangedEventV1 : IEvent, IRegardingOrganization
{
    protected CustomTemplateChangedEventV1()
    {
    }

    public CustomTemplateChangedEventV1(CustomTemplateDto template)
    {
        Template = template ?? throw new ArgumentNullException(nameof(template));
    }

    [Required]
    public CustomTemplateDto Template { get; set; }

    /// <summary>
    /// Read from Template.OwnerId on each access, so it throws NullReferenceException while
    /// Template is null. NotDefault rejects Guid.Empty.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid OrganizationId => Template.OwnerId;
}
