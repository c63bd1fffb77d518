/*
 * Route for applying one organization template to all signatures; it needs two GUIDs,
 * organizationId then templateId, in the same order as the constructor parameters and the path.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations.Templates;

public class ApplyToAllSignaturesRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "organizations/{organizationId:guid}/templates/{templateId:guid}/apply-to-all-signatures";

	public ApplyToAllSignaturesRoute(Guid organizationId, Guid templateId)
	{
		OrganizationId = organizationId;
		TemplateId = templateId;
	}

	public Guid OrganizationId { get; }

	public Guid TemplateId { get; }
}
