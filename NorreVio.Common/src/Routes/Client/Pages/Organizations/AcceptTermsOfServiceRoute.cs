/*
 * Route for an organization's accept-terms page, keyed by the organization GUID in the path, with
 * a redirect URL that is set after construction and may stay null.
 */
using NorreVio.Api.Contracts.Validation;
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations;

public class AcceptTermsOfServiceRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "organizations/{organizationId:guid}/accept-terms";

	public AcceptTermsOfServiceRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }

	[QueryStringParameter]
	[Optional]
	public Uri? RedirectUrl { get; set; }
}
