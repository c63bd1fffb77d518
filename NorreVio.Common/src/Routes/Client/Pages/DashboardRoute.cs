/*
 * Client page route for the dashboard, with a fixed template.
 */
namespace NorreVio.Common.Routes.Client.Pages;

public class DashboardRoute : RazorRoute
{
    public const string Template = "/dashboard";
}
