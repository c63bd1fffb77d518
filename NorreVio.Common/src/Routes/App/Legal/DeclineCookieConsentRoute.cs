/*
 * Fixed, parameterless route one segment below the cookie consent page, ending in decline.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Legal;

public class DeclineCookieConsentRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/legal/cookie-consent/decline";
}
