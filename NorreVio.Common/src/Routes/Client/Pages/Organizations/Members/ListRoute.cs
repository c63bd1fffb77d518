/*
 * Route for an organization's member list, with the view mode as a second path value after the
 * members segment.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations.Members;

/// <summary>
/// The route for the organization members list.
/// </summary>
public class ListRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Blazor.")]
	public const string Template = "organizations/{organizationId:guid}/members/{viewMode}";

	public ListRoute(Guid organizationId, ViewModes viewMode = ViewModes.Tile)
	{
		OrganizationId = organizationId;
		// Stores the enum member's name, so the default ViewModes.Tile becomes "Tile" and
		// ViewModes.List becomes "List" in the viewMode segment.
		ViewMode = viewMode.ToString();
	}

	public Guid OrganizationId { get; }

	public string ViewMode { get; }

	public enum ViewModes
	{
		List,
		Tile
	}
}
