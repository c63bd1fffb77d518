/*
 * Renders a fixed info alert saying payments are not available and every organization has free
 * full access; it has no parameters, services or state.
 */
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.App.Client.Pages;

namespace NorreVio.App.Client.Shared;

public class PaymentsNotAvailableNotice : SafeComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0,
            "<div class=\"alert alert-info\" role=\"alert\">\n    Payments aren't available yet. Every organization has full access for free.\n</div>");
    }
}
