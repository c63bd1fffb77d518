/*
 * Request contract that sends a refresh token and, through the second type argument of IRequest,
 * is paired with RefreshTokensResponseV1, which returns an auth token and a refresh token.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Authentication;

public class RefreshTokensRequestV1 : IRequest<RefreshTokensRequestV1, RefreshTokensResponseV1>
{
    public RefreshTokensRequestV1(string refreshToken)
    {
        RefreshToken = refreshToken;
    }

    // required for serialisation
    protected RefreshTokensRequestV1()
    {
    }

    [Required]
    public string RefreshToken { get; set; }

    public const string RouteTemplate = "api/authentication/refresh-tokens/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
