/*
 * Defines the request for listing organizations; it has no properties and is sent as a GET to a
 * fixed route with no placeholders.
 */
namespace NorreVio.Api.Contracts.Organizations;

public class FetchOrganizationsRequestV1 : IRequest<FetchOrganizationsRequestV1, FetchOrganizationsResponseV1>
{
    public const string RouteTemplate = "api/organizations/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;
}
