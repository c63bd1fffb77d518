/*
 * Command that verifies an email address using only a verification token; no person or address id
 * is sent, so the token is the sole input, and the response carries no data.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.EmailAddresses;

public class VerifyEmailAddressCommandV1 : ICommand<VerifyEmailAddressCommandV1, VerifyEmailAddressResponseV1>
{
    public VerifyEmailAddressCommandV1(string emailAddressVerificationToken)
    {
        EmailAddressVerificationToken = emailAddressVerificationToken;
    }

    // required for serialisation
    protected VerifyEmailAddressCommandV1()
    {
    }

    [Required]
    public string EmailAddressVerificationToken { get; set; }

    public const string RouteTemplate = "api/email-addresses/verify/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
