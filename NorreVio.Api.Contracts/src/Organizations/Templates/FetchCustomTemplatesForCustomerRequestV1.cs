/*
 * Lists the custom templates of one organization through a GET route.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class FetchCustomTemplatesForCustomerRequestV1 :
    IRequest<FetchCustomTemplatesForCustomerRequestV1, FetchCustomTemplatesForCustomerResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// Shares its prefix with the single-template route but ends without a {templateId} segment.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/templates/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected FetchCustomTemplatesForCustomerRequestV1()
    {
    }

    /// <summary>
    /// The id is stored unchecked.
    /// </summary>
    public FetchCustomTemplatesForCustomerRequestV1(Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
