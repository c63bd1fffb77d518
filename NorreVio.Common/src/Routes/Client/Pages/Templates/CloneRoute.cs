/*
 * Route to the clone page for one customer's template. RazorRoute fills both Guid placeholders
 * from the two properties, and RedirectUrl becomes a query parameter only when it is set.
 */
using System;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Common.Routes.Client.Pages.Templates;

public class CloneRoute : RazorRoute
{
    public const string Template = "customers/{customerId:guid}/templates/{templateId:guid}/clone";

    public CloneRoute(Guid customerId, Guid templateId)
    {
        CustomerId = customerId;
        TemplateId = templateId;
    }

    public Guid CustomerId { get; }

    public Guid TemplateId { get; }

    [QueryStringParameter]
    [Optional]
    public Uri? RedirectUrl { get; set; }
}
