/*
 * Fills the organizationId placeholder from the constructor's GUID; the cancel route in this
 * namespace extends the same path with a trailing cancel segment.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations.Subscriptions;

/// <summary>
/// The route for the subscription page.
/// </summary>
public class SubscriptionRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/organizations/{organizationId:guid}/subscription";

	public SubscriptionRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }
}
