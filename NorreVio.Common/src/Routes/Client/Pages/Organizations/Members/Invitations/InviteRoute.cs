/*
 * Route for inviting members into an organization; the organization GUID fills the only
 * placeholder, and the path ends in members/invite.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations.Members.Invitations;

public class InviteRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "organizations/{organizationId:guid}/members/invite";

	public InviteRoute(Guid organizationId)
	{
		OrganizationId = organizationId;
	}

	public Guid OrganizationId { get; }
}
