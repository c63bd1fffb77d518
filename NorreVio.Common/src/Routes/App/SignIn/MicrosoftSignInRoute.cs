/*
 * Fixed, parameterless route whose path, /MicrosoftIdentity/Account/SignIn, uses PascalCase
 * segments.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.SignIn;

public class MicrosoftSignInRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/MicrosoftIdentity/Account/SignIn";
}
