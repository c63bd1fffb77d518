/*
 * Command to clone an existing template within an organization; the id of the new copy comes back
 * in the paired response.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class CloneTemplateCommandV1 :
    ICommand<CloneTemplateCommandV1, CloneTemplateResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// The source template and the organization are both identified in the route.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/templates/{templateId}/clone/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected CloneTemplateCommandV1()
    {
    }

    /// <summary>
    /// Neither id is checked for Guid.Empty in this constructor.
    /// </summary>
    public CloneTemplateCommandV1(Guid organizationId, Guid templateId)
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
