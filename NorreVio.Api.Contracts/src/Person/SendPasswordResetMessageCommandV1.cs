/*
 * Asks for a password reset message to be sent to one email address, which is the only data in the
 * command.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class SendPasswordResetMessageCommandV1 :
    ICommand<SendPasswordResetMessageCommandV1, SendPasswordResetMessageResponseV1>
{
    public const string RouteTemplate = "api/person/send-password-reset-message/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected SendPasswordResetMessageCommandV1() { } // serialization only

    public SendPasswordResetMessageCommandV1(string emailAddress)
    {
        NullGuard.NotNull(emailAddress, nameof(emailAddress));

        EmailAddress = emailAddress;
    }

    /// <summary>
    /// EmailAddress validation treats null as valid, so it is Required that makes a missing address
    /// fail.
    /// </summary>
    [Required]
    [EmailAddress]
    public string EmailAddress { get; set; }
}
