/*
 * Route for one of the profile's email addresses; the emailAddressId placeholder, constrained to
 * GUIDs, is filled from the constructor argument.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Profile;

public class EmailAddressRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "profile/email-addresses/{emailAddressId:guid}";

	public EmailAddressRoute(Guid emailAddressId)
	{
		EmailAddressId = emailAddressId;
	}

	public Guid EmailAddressId { get; }
}
