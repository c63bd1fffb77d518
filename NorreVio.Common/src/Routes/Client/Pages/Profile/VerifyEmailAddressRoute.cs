/*
 * Route that carries an email address verification token in its last path segment; a null token
 * throws ArgumentNullException, while an empty string is accepted unchanged.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Profile;

public class VerifyEmailAddressRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/profile/email-addresses/verify/{emailAddressVerificationToken}";

	public VerifyEmailAddressRoute(string emailAddressVerificationToken)
	{
		ArgumentNullException.ThrowIfNull(emailAddressVerificationToken);

		EmailAddressVerificationToken = emailAddressVerificationToken;
	}

	public string EmailAddressVerificationToken { get; }
}
