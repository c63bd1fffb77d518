/*
 * Fixed, parameterless route for the Google sign-in callback at /sign-in/callback/google.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.SignIn;

public class GoogleCallbackRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/sign-in/callback/google";
}
