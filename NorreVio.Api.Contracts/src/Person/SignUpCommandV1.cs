/*
 * Registers a new person from names, an email verification token and a password; no email address
 * is sent.
 */
using NorreVio.Api.Contracts.Authentication;
using NorreVio.Api.Contracts.Validation;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class SignUpCommandV1 :
    ICommand<SignUpCommandV1, SignUpResponseV1>
{
    public const string RouteTemplate = "api/person/sign-up/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected SignUpCommandV1() { } // serialization only

    public SignUpCommandV1(
        string givenName,
        string familyName,
        string preferredName,
        string emailAddressVerificationToken,
        string password)
    {
        // All five arguments go through NullGuard; PhoneNumber is not one of them and can be set
        // only afterwards.
        NullGuard.NotNull(givenName, nameof(givenName));
        NullGuard.NotNull(familyName, nameof(familyName));
        NullGuard.NotNull(preferredName, nameof(preferredName));
        NullGuard.NotNull(emailAddressVerificationToken, nameof(emailAddressVerificationToken));
        NullGuard.NotNull(password, nameof(password));

        GivenName = givenName;
        FamilyName = familyName;
        PreferredName = preferredName;
        EmailAddressVerificationToken = emailAddressVerificationToken;
        Password = password;
    }

    [Required]
    public string GivenName { get; set; }

    [Required]
    public string FamilyName { get; set; }

    [Required]
    public string PreferredName { get; set; }

    /// <summary>
    /// Phone accepts null, so an unset number passes while a number that is present must match a
    /// phone format.
    /// </summary>
    [Optional]
    [Phone]
    public string? PhoneNumber { get; set; }

    [Required]
    public string EmailAddressVerificationToken { get; set; }

    /// <summary>
    /// Length counts characters: a 7-character password fails with the message below, any length
    /// from 8 to 4096 passes, and 4097 fails; null is left to Required.
    /// </summary>
    [Required]
    [StringLength(
        maximumLength: 4096,
        MinimumLength = 8,
        ErrorMessage = "Please choose a secure password that is between 8 and 4096 characters long.")]
    public string Password { get; set; }
}
