/*
 * Fixed, parameterless route to the check-your-email page shown during sign-up under
 * /account/sign-up.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Account;

public class SentEmailAddressVerificationLinkRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/account/sign-up/check-your-email";
}
