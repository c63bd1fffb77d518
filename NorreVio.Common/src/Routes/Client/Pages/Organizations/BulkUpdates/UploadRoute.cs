/*
 * Fills the single organizationId placeholder, which the :guid constraint limits to GUID text,
 * from the Guid passed to the constructor; no other values are needed.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations.BulkUpdates;

/// <summary>
/// The route for uploading a bulk updates file.
/// </summary>
public class UploadRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "organizations/{organizationId:guid}/bulk-updates/upload";

	public UploadRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }
}
