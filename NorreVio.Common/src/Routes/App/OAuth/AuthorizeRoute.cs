/*
 * Holds only the fixed path /oauth/authorize, with no placeholders to fill and no constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.OAuth;

/// <summary>
/// The OAuth authorization endpoint.
/// </summary>
public class AuthorizeRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/oauth/authorize";
}
