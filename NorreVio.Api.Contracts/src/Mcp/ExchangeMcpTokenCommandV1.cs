/*
 * Token exchange command shaped like an OAuth 2.0 token request: GrantType selects the flow and
 * ClientId is always Required, while the remaining fields are optional because each grant type
 * uses a different subset of them.
 */
using System;
using System.ComponentModel.DataAnnotations;

using NullGuard;

using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Mcp;

public class ExchangeMcpTokenCommandV1 : ICommand<ExchangeMcpTokenCommandV1, ExchangeMcpTokenResponseV1>
{
    public ExchangeMcpTokenCommandV1(string grantType, Guid clientId, [AllowNull] string code, [AllowNull] string redirectUri, [AllowNull] string codeVerifier, [AllowNull] string refreshToken)
    {
        GrantType = grantType;
        ClientId = clientId;
        Code = code;
        RedirectUri = redirectUri;
        CodeVerifier = codeVerifier;
        RefreshToken = refreshToken;
    }

    // required for serialisation
    protected ExchangeMcpTokenCommandV1()
    {
    }

    [Required]
    public string GrantType { get; set; }

    [Required]
    [NotDefault]
    public Guid ClientId { get; set; }

    [Optional]
    public string Code { get; set; }

    [Optional]
    public string RedirectUri { get; set; }

    [Optional]
    public string CodeVerifier { get; set; }

    [Optional]
    public string RefreshToken { get; set; }

    /// <summary>
    /// In OAuth 2.0 with PKCE, the authorization_code grant supplies Code, RedirectUri and
    /// CodeVerifier, while the refresh_token grant supplies RefreshToken.
    /// </summary>
    public const string AuthorizationCodeGrantType = "authorization_code";
    public const string RefreshTokenGrantType = "refresh_token";

    public const string RouteTemplate = "api/mcp/exchange-mcp-token/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
