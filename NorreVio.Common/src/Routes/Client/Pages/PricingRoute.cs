/*
 * Client page route for the pricing page, with no parameters.
 */
namespace NorreVio.Common.Routes.Client.Pages;

public class PricingRoute : RazorRoute
{
    public const string Template = "/pricing";
}
