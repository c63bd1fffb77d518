/*
 * Response holding an auth token and a refresh token, both Required; the refresh, sign-in and
 * third-party sign-in requests all name it as their response type.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Authentication;

public class RefreshTokensResponseV1 : IResponse
{
    public RefreshTokensResponseV1(string authToken, string refreshToken)
    {
        AuthToken = authToken;
        RefreshToken = refreshToken;
    }

    // required for serialisation
    protected RefreshTokensResponseV1()
    {
    }

    [Required]
    public string AuthToken { get; set; }

    [Required]
    public string RefreshToken { get; set; }
}
