/*
 * Renders a fixed Bootstrap info alert telling the user their organization has complimentary
 * access and nothing to pay; it takes no parameters or state.
 */
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.App.Client.Pages;

namespace NorreVio.App.Client.Shared;

public class ComplimentaryAccessNotice : SafeComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0,
            "<div class=\"alert alert-info\" role=\"alert\">\n    Your organization has complimentary access to NorreVio. There's nothing to pay.\n</div>");
    }
}
