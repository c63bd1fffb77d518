/*
 * Route for an organization's standing page, which sits beside subscription rather than under it;
 * the organization GUID is the only value.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations.Subscriptions;

public class StandingRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/organizations/{organizationId:guid}/standing";

	public StandingRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }
}
