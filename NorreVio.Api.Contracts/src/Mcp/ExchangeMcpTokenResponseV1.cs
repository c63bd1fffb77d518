/*
 * Token exchange result carrying either an Error code or the issued access and refresh tokens,
 * lifetime in seconds and scope; every string is optional.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Mcp;

public class ExchangeMcpTokenResponseV1 : IResponse
{
    public ExchangeMcpTokenResponseV1(
        [AllowNull] string error,
        [AllowNull] string accessToken,
        [AllowNull] string refreshToken,
        int expiresInSeconds,
        [AllowNull] string scope)
    {
        Error = error;
        AccessToken = accessToken;
        RefreshToken = refreshToken;
        ExpiresInSeconds = expiresInSeconds;
        Scope = scope;
    }

    // required for serialisation
    protected ExchangeMcpTokenResponseV1()
    {
    }

    [Optional]
    public string Error { get; set; }

    [Optional]
    public string AccessToken { get; set; }

    [Optional]
    public string RefreshToken { get; set; }

    [Required]
    public int ExpiresInSeconds { get; set; }

    [Optional]
    public string Scope { get; set; }

    /// <summary>
    /// OAuth 2.0 error code strings for the Error field.
    /// </summary>
    public const string InvalidGrant = "invalid_grant";
    public const string InvalidRequest = "invalid_request";
    public const string UnsupportedGrantType = "unsupported_grant_type";

    /// <summary>
    /// Builds an error-only result: both tokens and scope are null and ExpiresInSeconds is 0, which
    /// still satisfies Required on the int.
    /// </summary>
    public static ExchangeMcpTokenResponseV1 Failure(string error) =>
        new(error, null, null, 0, null);
}
