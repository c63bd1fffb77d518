/*
 * Fixed, parameterless route to the check-your-email page of the password reset flow.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Account;

public class SentPasswordResetLinkRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/account/reset-password/check-your-email";
}
