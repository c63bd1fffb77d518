/*
 * Sign-in request carrying an email address and password, POSTed to the sign-in route; it names
 * RefreshTokensResponseV1 as its response, so sign-in returns the same token pair shape as a
 * refresh.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Authentication;

public class
    SignInRequestV1 : IRequest<SignInRequestV1,
        RefreshTokensResponseV1>
{
    public SignInRequestV1(string emailAddress, string password)
    {
        EmailAddress = emailAddress;
        Password = password;
    }

    // required for serialisation
    protected SignInRequestV1()
    {
    }

    [Required]
    [EmailAddress]
    public string EmailAddress { get; set; }

    [Required]
    public string Password { get; set; }

    public const string RouteTemplate = "api/authentication/sign-in/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
