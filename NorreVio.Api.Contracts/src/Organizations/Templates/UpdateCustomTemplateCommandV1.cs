/*
 * Command that replaces a custom template's fields; the organization id used in the route is taken
 * from the template's owner.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class UpdateCustomTemplateCommandV1 : ICommand<UpdateCustomTemplateCommandV1, UpdateCustomTemplateResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// Only {organizationId} is in the route; the template's own id travels inside Template.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/templates/modify/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected UpdateCustomTemplateCommandV1()
    {
    }

    public UpdateCustomTemplateCommandV1(CustomTemplateDto template)
    {
        if (template == null)
        {
            throw new ArgumentNullException(nameof(template), "[NullGuard] template is null.");
        }

        Template = template;
        // Copied once from OwnerId when the command is built; a later change to Template.OwnerId
        // is not reflected here, because the Guid value is copied.
        OrganizationId = template.OwnerId;
    }

    [Required]
    public CustomTemplateDto Template { get; set; } = null!;

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
