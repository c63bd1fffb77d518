/*
 * Fills the single organizationId placeholder from the constructor's GUID; the :guid constraint
 * limits that path segment to GUID text, so other values do not match.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations;

/// <summary>
/// The route for editing an organization.
/// </summary>
public class EditRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "organizations/{organizationId:guid}/edit";

	public EditRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }
}
