/*
 * Fixed, parameterless route for the GDPR page at /legal/gdpr.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Legal;

public class GdprRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/legal/gdpr";
}
