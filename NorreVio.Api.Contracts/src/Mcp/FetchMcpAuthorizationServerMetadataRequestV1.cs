/*
 * Parameterless GET request for the authorization server's metadata; it sends no fields and is
 * answered with the issuer, endpoint addresses and supported scopes.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Mcp;

public class
    FetchMcpAuthorizationServerMetadataRequestV1 : IRequest<FetchMcpAuthorizationServerMetadataRequestV1,
        FetchMcpAuthorizationServerMetadataResponseV1>
{
    public FetchMcpAuthorizationServerMetadataRequestV1()
    {
    }

    public const string RouteTemplate = "api/mcp/authorization-server-metadata/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;
}
