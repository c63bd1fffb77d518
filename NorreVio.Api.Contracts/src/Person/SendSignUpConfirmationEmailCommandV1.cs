/*
 * Asks for a sign-up link to be emailed to one address; the Description attribute documents that
 * single property.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class SendSignUpConfirmationEmailCommandV1 :
    ICommand<SendSignUpConfirmationEmailCommandV1, SendSignUpConfirmationEmailResponseV1>
{
    /// <summary>
    /// The route names the action generate-sign-up-link, which differs from the type name, so
    /// search for both when tracing it.
    /// </summary>
    public const string RouteTemplate = "api/person/generate-sign-up-link/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected SendSignUpConfirmationEmailCommandV1() { } // serialization only

    public SendSignUpConfirmationEmailCommandV1(string emailAddress)
    {
        NullGuard.NotNull(emailAddress, nameof(emailAddress));

        EmailAddress = emailAddress;
    }

    [Required]
    [EmailAddress]
    [Description("The email address to which the sign-up link is to be sent")]
    public string EmailAddress { get; set; }
}
