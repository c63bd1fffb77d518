/*
 * Renders a page heading that wraps a Title component showing Value, as h1 for Level 1 and h2
 * otherwise, with an optional horizontal rule after it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Pages;

namespace NorreVio.App.Client.Shared;

public class PageHeader : SafeComponentBase
{
    [Parameter]
    [Optional]
    [Range(1, 2)]
    public int Level { get; set; } = 1;

    [Parameter]
    [Required]
    public string Value { get; set; } = null!;

    [Parameter]
    [Optional]
    public bool Divider { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Only Level 1 produces h1. Any other value, including one outside the declared range such
        // as 3, produces h2.
        if (Level == 1)
        {
            builder.OpenElement(0, "h1");
            builder.OpenComponent<Title>(1);
            builder.AddComponentParameter(2, "Value", Value);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            // The branches use different sequence numbers, so a change of Level is diffed as a
            // different element.
            builder.OpenElement(3, "h2");
            builder.OpenComponent<Title>(4);
            builder.AddComponentParameter(5, "Value", Value);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // The rule is a sibling placed after the heading, not inside it.
        if (Divider)
            builder.AddMarkupContent(6, "<hr>");
    }
}
