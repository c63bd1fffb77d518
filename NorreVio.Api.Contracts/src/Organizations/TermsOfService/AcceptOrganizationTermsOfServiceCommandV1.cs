/*
 * Command by which an organization accepts the terms of service; it carries nothing but the
 * organization id.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.TermsOfService;

public class AcceptOrganizationTermsOfServiceCommandV1 :
    ICommand<AcceptOrganizationTermsOfServiceCommandV1, AcceptOrganizationTermsOfServiceResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// The organization id in the route is the command's only input.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/terms-of-service/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected AcceptOrganizationTermsOfServiceCommandV1()
    {
    }

    /// <summary>
    /// The id is stored unchecked, so Guid.Empty is not caught here.
    /// </summary>
    public AcceptOrganizationTermsOfServiceCommandV1(Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
