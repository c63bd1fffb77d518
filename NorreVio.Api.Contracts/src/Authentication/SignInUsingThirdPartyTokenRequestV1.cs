/*
 * Sign-in request that carries a single token in place of an email address and password and, like
 * SignInRequestV1, is answered with the auth token and refresh token pair of
 * RefreshTokensResponseV1.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Authentication;

public class SignInUsingThirdPartyTokenRequestV1 : IRequest<SignInUsingThirdPartyTokenRequestV1, RefreshTokensResponseV1>
{
    public SignInUsingThirdPartyTokenRequestV1(string token)
    {
        Token = token;
    }

    // required for serialisation
    protected SignInUsingThirdPartyTokenRequestV1()
    {
    }

    [Required]
    public string Token { get; set; }

    public const string RouteTemplate = "api/authentication/sign-in-using-third-party-token/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
