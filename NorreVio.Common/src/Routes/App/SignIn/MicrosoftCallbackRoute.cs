/*
 * Fixed, parameterless route for the Microsoft callback, at /signin-oidc rather than under
 * /sign-in.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.SignIn;

public class MicrosoftCallbackRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/signin-oidc";
}
