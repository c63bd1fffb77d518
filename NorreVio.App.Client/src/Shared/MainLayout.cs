using Microsoft.AspNetCore.Components;
using NorreVio.App.Client.Pages;

namespace NorreVio.App.Client.Shared;

public class MainLayout : SafeLayoutComponentBase
{
    /// <summary>
    /// Sequence numbers must stay fixed and increasing, since the renderer diffs by them; the b-
    /// attribute ties the elements to the scoped stylesheet.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent(0, typeof(Header));
        __builder.CloseComponent();
        __builder.AddMarkupContent(1, "\n\n");
        __builder.OpenElement(2, "main");
        __builder.AddAttribute(3, "aria-label", "Content");
        __builder.AddAttribute(4, "role", "main");
        __builder.AddAttribute(5, "b-5qanyx35x2");
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "container body-content pt-3 pb-5");
        __builder.AddAttribute(8, "b-5qanyx35x2");
        // The routed page renders inside the container, between header and footer.
        __builder.AddContent(9, Body);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(10, "\n\n");
        __builder.OpenComponent(11, typeof(Footer));
        __builder.CloseComponent();
    }
}
