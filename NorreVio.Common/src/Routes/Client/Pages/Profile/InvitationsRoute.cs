namespace NorreVio.Common.Routes.Client.Pages.Profile;

/// <summary>
/// The route for the profile invitations page.
/// </summary>
public class InvitationsRoute : RazorRoute
{
	/// <summary>
	/// Fixed path without parameters; the page needs no identifiers to build.
	/// </summary>
	public const string Template = "/profile/invitations";
}
