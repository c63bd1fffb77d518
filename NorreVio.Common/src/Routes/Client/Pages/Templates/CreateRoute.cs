/*
 * Route to the template creation page; CustomerId fills the template's single placeholder.
 */
using System;

namespace NorreVio.Common.Routes.Client.Pages.Templates;

public class CreateRoute : RazorRoute
{
    public const string Template = "customer/{customerId:guid}/template/create";

    public CreateRoute(Guid customerId)
    {
        CustomerId = customerId;
    }

    public Guid CustomerId { get; }
}
