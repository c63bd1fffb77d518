/*
 * Command that deletes an organization's custom template and names a replacement template for the
 * signatures that used it.
 */
using System.ComponentModel;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class DeleteCustomTemplateCommandV1 :
    ICommand<DeleteCustomTemplateCommandV1, DeleteCustomTemplateResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// Sent as a POST to a route ending in "delete" rather than as an HTTP DELETE, with both ids in
    /// the route.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/templates/{templateId}/delete/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected DeleteCustomTemplateCommandV1()
    {
    }

    /// <summary>
    /// The fallback id is not in the route, and this constructor does not compare it with
    /// templateId.
    /// </summary>
    public DeleteCustomTemplateCommandV1(Guid organizationId, Guid templateId, Guid fallbackTemplateId)
    {
        OrganizationId = organizationId;
        TemplateId = templateId;
        FallbackTemplateId = fallbackTemplateId;
    }

    [Required]
    [NotDefault]
    public Guid TemplateId { get; set; }

    [Required]
    [NotDefault]
    [Description("If any signatures use the template which is about to be deleted, they will be updated to use " +
                 "this template instead.")]
    public Guid FallbackTemplateId { get; set; }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
