/*
 * Fixed, parameterless route for the profile details page.
 */
namespace NorreVio.Common.Routes.Client.Pages.Profile;

public class DetailsRoute : RazorRoute
{
	public const string Template = "/profile/details";
}
