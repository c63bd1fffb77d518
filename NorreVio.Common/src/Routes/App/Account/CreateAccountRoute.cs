/*
 * Carries the email address verification token for the create-account page under /account/sign-up;
 * the constructor throws ArgumentNullException on a null token, though an empty string is accepted
 * unchanged.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Account;

public class CreateAccountRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/account/sign-up/create-account/{emailAddressVerificationToken}";

	public CreateAccountRoute(string emailAddressVerificationToken)
	{
		ArgumentNullException.ThrowIfNull(emailAddressVerificationToken);

		EmailAddressVerificationToken = emailAddressVerificationToken;
	}

	public string EmailAddressVerificationToken { get; }
}
