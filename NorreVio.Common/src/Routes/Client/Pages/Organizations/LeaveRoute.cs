/*
 * Route for leaving an organization; the constructor's GUID fills the organizationId placeholder,
 * the only variable segment in the path.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations;

public class LeaveRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "organizations/{organizationId:guid}/leave";

	public LeaveRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }
}
