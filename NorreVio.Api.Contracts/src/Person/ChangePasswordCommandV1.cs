/*
 * Sends a new password by POST to the change-password route.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class ChangePasswordCommandV1 : ICommand<ChangePasswordCommandV1, ChangePasswordResponseV1>
{
    public const string RouteTemplate = "api/person/change-password/v1";

    protected ChangePasswordCommandV1()
    {
    }

    public ChangePasswordCommandV1(string password)
    {
        Password = password ?? throw new ArgumentNullException(nameof(password));
    }

    /// <summary>
    /// Validation fails on null or on any length outside 8 to 4096 inclusive, so a 7-character
    /// password fails with this message. The constructor checks only for null.
    /// </summary>
    [Required]
    [StringLength(4096, MinimumLength = 8,
        ErrorMessage = "Please choose a secure password that is between 8 and 4096 characters long.")]
    public string Password { get; set; }

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
