/*
 * Parameterless GET request for the protected resource's metadata; it carries no fields and is
 * answered with the resource, its authorization servers and supported scopes.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Mcp;

public class FetchMcpProtectedResourceMetadataRequestV1 : IRequest<FetchMcpProtectedResourceMetadataRequestV1, FetchMcpProtectedResourceMetadataResponseV1>
{
    // required for serialisation
    public FetchMcpProtectedResourceMetadataRequestV1()
    {
    }

    public const string RouteTemplate = "api/mcp/protected-resource-metadata/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;
}
