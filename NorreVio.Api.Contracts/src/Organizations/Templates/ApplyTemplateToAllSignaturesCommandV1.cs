/*
 * Command that applies one template to every signature of an organization; both ids are placed in
 * the POST route.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class ApplyTemplateToAllSignaturesCommandV1 :
    ICommand<ApplyTemplateToAllSignaturesCommandV1, ApplyTemplateToAllSignaturesResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// Both {organizationId} and {templateId} are route placeholders, matching the two id
    /// properties.
    /// </summary>
    public const string RouteTemplate =
        "api/organizations/{organizationId}/templates/{templateId}/apply-to-all-signatures/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected ApplyTemplateToAllSignaturesCommandV1()
    {
    }

    /// <summary>
    /// The parameters are ordered organization id first and template id second; swapping two Guids
    /// would still compile, so callers must keep that order.
    /// </summary>
    public ApplyTemplateToAllSignaturesCommandV1(Guid organizationId, Guid templateId)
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
