/*
 * Renders a floated Isla Monster illustration and byline beside the caller's ChildContent, and
 * clearfix keeps the outer div tall enough to contain the float.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.App.Client.Shared;

public class GettingStarted : SafeComponentBase
{
    [Parameter, Required]
    public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "getting-started clearfix mb-3");
        // The byline markup is emitted verbatim; its float-start block sits on the left and the
        // child content wraps around it.
        builder.AddMarkupContent(2, "<div class=\"suggestion-byline float-start mb-2 mb-md-3 me-3 me-md-5\"><img class=\"img img-fluid\" src=\"/assets/images/monsters/isla.svg\" alt=\"Isla Monster\"><br>\n        Isla Monster is here to help!\n    </div>\n\n    ");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}
