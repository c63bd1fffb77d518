/*
 * Authorization server metadata in the manner of OAuth 2.0 server metadata: the issuer, the
 * authorization, token and client registration endpoints, and the supported scopes, all marked
 * Required.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Mcp;

public class FetchMcpAuthorizationServerMetadataResponseV1 : IResponse
{
    public FetchMcpAuthorizationServerMetadataResponseV1(
        string issuer,
        string authorizationEndpoint,
        string tokenEndpoint,
        string registrationEndpoint,
        string[] scopesSupported)
    {
        Issuer = issuer;
        AuthorizationEndpoint = authorizationEndpoint;
        TokenEndpoint = tokenEndpoint;
        RegistrationEndpoint = registrationEndpoint;
        ScopesSupported = scopesSupported;
    }

    // required for serialisation
    protected FetchMcpAuthorizationServerMetadataResponseV1()
    {
    }

    [Required]
    public string Issuer { get; set; }

    [Required]
    public string AuthorizationEndpoint { get; set; }

    [Required]
    public string TokenEndpoint { get; set; }

    [Required]
    public string RegistrationEndpoint { get; set; }

    /// <summary>
    /// Required only rules out a null array; an empty array still passes.
    /// </summary>
    [Required]
    public string[] ScopesSupported { get; set; }
}
