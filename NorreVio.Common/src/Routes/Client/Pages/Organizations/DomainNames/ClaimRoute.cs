using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations.DomainNames;

/// <summary>
/// Represents the route for the organization domain names claim page.
/// </summary>
public class ClaimRoute : RazorRoute
{
	/// <summary>
	/// Only a guid organization id matches; the claim page is a sub-path of the domain names list.
	/// </summary>
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "organizations/{organizationId:guid}/domain-names/claim";

	public ClaimRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }
}
