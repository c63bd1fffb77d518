/*
 * Lays out up to three optional button fragments in a Bootstrap row of equal thirds, which stack
 * below the md breakpoint. Each fragment sits in a d-grid, so its buttons stretch to the full
 * column width.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.App.Client.Shared;

public class BlockButtons : SafeComponentBase
{
    [Parameter, Optional]
    public RenderFragment Left { get; set; }

    [Parameter, Optional]
    public RenderFragment Middle { get; set; }

    [Parameter, Optional]
    public RenderFragment Right { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // my-3 spaces the row from the content around it, and mb-3 on each column keeps the
        // columns apart once they stack on narrow screens.
        builder.AddAttribute(1, "class", "row my-3");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-4 mb-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-grid gap-2");
        // A null fragment adds nothing, but its column div still renders, so Middle and Right keep
        // their positions when Left is omitted.
        builder.AddContent(6, Left);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(7, "\n    ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-md-4 mb-3");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-grid gap-2");
        builder.AddContent(12, Middle);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n    ");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "col-md-4 mb-3");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "d-grid gap-2");
        builder.AddContent(18, Right);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
