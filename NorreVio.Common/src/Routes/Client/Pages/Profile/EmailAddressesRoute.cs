/*
 * Fixed, parameterless route for the profile email address list at profile/email-addresses.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Profile;

public class EmailAddressesRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "profile/email-addresses";
}
