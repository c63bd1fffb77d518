/*
 * Route for editing an organization's template, keyed by the organization GUID; Search is a
 * nullable, settable value kept out of the path template, so it can stay null.
 */
using NorreVio.Api.Contracts.Validation;
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations.OrganizationTemplate;

public class EditRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "organizations/{organizationId:guid}/organization-template";

	public EditRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }

	[QueryStringParameter]
	[Optional]
	public string? Search { get; set; }
}
