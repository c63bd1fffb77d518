/*
 * Builds the app's page frame in code: a Header component, a main landmark holding a padded
 * container into which the routed page Body is rendered, and then a Footer.
 */
using Microsoft.AspNetCore.Components;
using NorreVio.App.Client.Pages;

namespace NorreVio.App.Client.Shared;

public class MainLayout : SafeLayoutComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed literals so the renderer can diff trees; keep them unique
        // and rising when editing.
        builder.OpenComponent(0, typeof(Header));
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\n\n");
        builder.OpenElement(2, "main");
        builder.AddAttribute(3, "aria-label", "Content");
        builder.AddAttribute(4, "role", "main");
        // The valueless scope attribute ties the element to the isolated CSS rules, which won't
        // match elements that lack it.
        builder.AddAttribute(5, "b-5qanyx35x2");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "container body-content pt-3 pb-5");
        builder.AddAttribute(8, "b-5qanyx35x2");
        builder.AddContent(9, Body);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(10, "\n\n");
        builder.OpenComponent(11, typeof(Footer));
        builder.CloseComponent();
    }
}
