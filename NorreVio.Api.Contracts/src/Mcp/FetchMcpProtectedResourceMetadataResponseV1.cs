/*
 * Protected resource metadata naming the resource identifier, the authorization servers for it and
 * the scopes it supports; all three are Required, though Required rejects only null arrays, not
 * empty ones.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Mcp;

public class FetchMcpProtectedResourceMetadataResponseV1 : IResponse
{
    public FetchMcpProtectedResourceMetadataResponseV1(
        string resource,
        string[] authorizationServers,
        string[] scopesSupported)
    {
        Resource = resource;
        AuthorizationServers = authorizationServers;
        ScopesSupported = scopesSupported;
    }

    // required for serialisation
    protected FetchMcpProtectedResourceMetadataResponseV1()
    {
    }

    [Required]
    public string Resource { get; set; }

    [Required]
    public string[] AuthorizationServers { get; set; }

    [Required]
    public string[] ScopesSupported { get; set; }
}
