/*
 * Fetches one custom template of an organization by id through a GET route.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class FetchCustomTemplateForCustomerRequestV1 :
    IRequest<FetchCustomTemplateForCustomerRequestV1, FetchCustomTemplateForCustomerResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// The same path as the template list route plus a {templateId} segment, so both ids come from
    /// the route.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/templates/{templateId}/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected FetchCustomTemplateForCustomerRequestV1()
    {
    }

    /// <summary>
    /// Neither id is checked for Guid.Empty in this constructor.
    /// </summary>
    public FetchCustomTemplateForCustomerRequestV1(Guid organizationId, Guid templateId)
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
