/*
 * Fixed, parameterless route for the profile consolidate page at profile/consolidate.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Profile;

public class ConsolidateRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "profile/consolidate";
}
