/*
 * Command that creates a custom template for an organization from a name, a description and HTML
 * markup, and returns the new template's id in the paired response.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class CreateCustomTemplateCommandV1 : ICommand<CreateCustomTemplateCommandV1, CreateCustomTemplateResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// Unlike the clone and delete routes, this one has no {templateId} placeholder, because the
    /// template does not exist yet and its id comes back in the response.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/templates/create/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected CreateCustomTemplateCommandV1()
    {
    }

    /// <summary>
    /// The three strings are checked in order, so the first null among name, description and html
    /// is the one reported; empty strings pass, and organizationId is not checked.
    /// </summary>
    public CreateCustomTemplateCommandV1(Guid organizationId, string name, string description, string html)
    {
        if (name == null)
        {
            throw new ArgumentNullException(nameof(name), "[NullGuard] name is null.");
        }

        if (description == null)
        {
            throw new ArgumentNullException(nameof(description), "[NullGuard] description is null.");
        }

        if (html == null)
        {
            throw new ArgumentNullException(nameof(html), "[NullGuard] html is null.");
        }

        OrganizationId = organizationId;
        Name = name;
        Description = description;
        Html = html;
    }

    [Required]
    public string Name { get; set; } = null!;

    [Required]
    public string Description { get; set; } = null!;

    /// <summary>
    /// Holds raw HTML markup as a plain string; nothing in this type checks or alters its contents.
    /// </summary>
    [Required]
    public string Html { get; set; } = null!;

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
