/*
 * Completes a password reset with a reset token and a new password; no person id is sent, so
 * within this contract the token alone ties the request to an account.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class ResetPasswordCommandV1 :
    ICommand<ResetPasswordCommandV1, ResetPasswordResponseV1>
{
    public const string RouteTemplate = "api/person/reset-password/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected ResetPasswordCommandV1() { } // serialization only

    public ResetPasswordCommandV1(string passwordResetToken, string newPassword)
    {
        NullGuard.NotNull(passwordResetToken, nameof(passwordResetToken));
        NullGuard.NotNull(newPassword, nameof(newPassword));

        PasswordResetToken = passwordResetToken;
        NewPassword = newPassword;
    }

    [Required]
    public string PasswordResetToken { get; set; }

    /// <summary>
    /// Required rejects empty and whitespace-only strings by default, so a blank new password
    /// fails.
    /// </summary>
    [Required]
    public string NewPassword { get; set; }
}
