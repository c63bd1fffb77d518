/*
 * Fixed route for email preferences, located under /account, not /profile.
 */
namespace NorreVio.Common.Routes.Client.Pages.Profile;

public class EmailPreferencesRoute : RazorRoute
{
	public const string Template = "/account/email-preferences";
}
