/*
 * Route for cancelling an organization's subscription; the path begins with a slash and its only
 * placeholder takes the organization GUID.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations.Subscriptions;

public class CancelRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/organizations/{organizationId:guid}/subscription/cancel";

	public CancelRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }
}
