/*
 * Sets the page title through the PageTitle service whenever parameters are set, skipping a null
 * Value, and also renders Value as plain text where the component is placed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.App.Client.Pages;
using NorreVio.App.Client.Services;
using System.ComponentModel.DataAnnotations;

using PageTitle = NorreVio.App.Client.Services.PageTitle;

namespace NorreVio.App.Client.Shared;

public class Title : SafeComponentBase
{
    [Inject]
    protected PageTitle PageTitle { get; set; } = null!;
    
    [Parameter]
    [Required]
    public string Value { get; set; } = null!;

    protected override async Task OnParametersSetAsync()
    {
        if (Value is null) return;
        await PageTitle.Set(Value);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, Value);
    }
}
