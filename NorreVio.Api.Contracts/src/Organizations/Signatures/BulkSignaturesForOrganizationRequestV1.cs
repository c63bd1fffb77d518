/*
 * Requests every signature of one organization at once, sent as a GET with the organization id in
 * the route.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Signatures;

public class BulkSignaturesForOrganizationRequestV1 :
    IRequest<BulkSignaturesForOrganizationRequestV1, BulkSignaturesForOrganizationResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// The route carries only {organizationId}, so the response covers all of that organization's
    /// signatures.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/signatures/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected BulkSignaturesForOrganizationRequestV1()
    {
    }

    public BulkSignaturesForOrganizationRequestV1(Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
