/*
 * Client page route for the site root, with no parameters.
 */
namespace NorreVio.Common.Routes.Client.Pages;

public class IndexRoute : RazorRoute
{
    public const string Template = "/";
}
