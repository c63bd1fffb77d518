/*
 * Fixed route for the forgot-password page; it has no constructor and no placeholders to fill.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Account;

public class ResetPasswordRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/account/forgot-password";
}
