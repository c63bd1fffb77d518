/*
 * Wraps child content in a span and shows a Bootstrap-styled tooltip below it holding Title while
 * IsVisible is true. Hovering shows it, leaving hides it, and clicking toggles it; each handler
 * sets the flag and requests a re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.App.Client.Pages;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Shared;

public class Tooltip : SafeComponentBase
{
    private bool IsVisible { get; set; }

    [Parameter]
    [Required]
    public RenderFragment ChildContent { get; set; } = null!;

    [Parameter]
    [Required]
    public string Title { get; set; } = null!;

    private async Task OnClick()
    {
        await Task.CompletedTask;
        // Toggling combines with hover: entering already shows the tooltip, so a click while still
        // hovering hides it until the pointer leaves and enters again.
        IsVisible = !IsVisible;
        StateHasChanged();
    }

    private async Task OnMouseEnter()
    {
        await Task.CompletedTask;
        IsVisible = true;
        StateHasChanged();
    }

    private async Task OnMouseLeave()
    {
        await Task.CompletedTask;
        IsVisible = false;
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "tooltip-host");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        builder.AddAttribute(3, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnter));
        builder.AddAttribute(4, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));
        builder.AddContent(5, ChildContent);

        // The tooltip is rendered inside the span, so moving the pointer onto the tooltip itself
        // does not fire mouseleave on the host.
        if (IsVisible)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "tooltip bs-tooltip-bottom show");
            builder.AddAttribute(8, "role", "tooltip");
            builder.AddMarkupContent(9, "<div class=\"tooltip-arrow\"></div>\n            ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "tooltip-inner");
            // Title is added as text content, so any markup in it is shown literally.
            builder.AddContent(12, Title);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
