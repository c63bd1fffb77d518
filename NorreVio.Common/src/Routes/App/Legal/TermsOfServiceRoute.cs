/*
 * Fixed, parameterless route for the terms of service page at /legal/terms-of-service.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Legal;

public class TermsOfServiceRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/legal/terms-of-service";
}
