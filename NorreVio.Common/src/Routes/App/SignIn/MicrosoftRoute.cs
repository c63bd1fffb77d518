/*
 * Fixed, parameterless route for Microsoft sign-in at /sign-in/microsoft.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.SignIn;

public class MicrosoftRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/sign-in/microsoft";
}
