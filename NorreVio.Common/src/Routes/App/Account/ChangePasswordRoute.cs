/*
 * Carries the password reset token that fills the single placeholder of the change-password page
 * template; the token is required, so construction throws ArgumentNullException when it is null.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Account;

public class ChangePasswordRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/account/reset-password/change-password/{passwordResetToken}";

	public ChangePasswordRoute(string passwordResetToken)
	{
		ArgumentNullException.ThrowIfNull(passwordResetToken);

		PasswordResetToken = passwordResetToken;
	}

	public string PasswordResetToken { get; }
}
