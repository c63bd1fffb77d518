using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.OAuth;

/// <summary>
/// The route for the OAuth consent page.
/// </summary>
public class ConsentRoute : RazorRoute
{
	/// <summary>
	/// Fixed path with no parameters.
	/// </summary>
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/oauth/consent";
}
