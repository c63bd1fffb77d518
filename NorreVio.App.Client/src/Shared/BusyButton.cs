/*
 * Renders a button bound to a Busy tracker. While any operation runs, the button is disabled and
 * shows BusyContent, or by default a spinner with the newest operation's text. Otherwise it shows
 * ChildContent and is disabled only when ShouldDisable returns true. It subscribes to the
 * tracker's change action, so it re-renders as operations start and finish.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Contracts.Validation;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Shared;

public class BusyButton : SafeComponentBase
{
    [Parameter, Required]
    public Busy Busy { get; set; }

    [Parameter, Required]
    public RenderFragment ChildContent { get; set; }

    [Parameter, Optional]
    public RenderFragment BusyContent { get; set; }

    [Parameter(CaptureUnmatchedValues = true), Required]
    public IDictionary<string, object> AllOtherAttributes { get; set; } = new ConcurrentDictionary<string, object>();

    [Parameter, Optional]
    public Func<bool> ShouldDisable { get; set; } = () => false;

    private bool IsDisabled => Busy.IsBusy || ShouldDisable();

    private RenderFragment ActualContent
    {
        get
        {
            if (Busy.IsBusy == false)
                return ChildContent;
            return BusyContent ?? GetDefaultBusyContent();
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        DoNowThen.UndoOnDispose(
            () => this.Busy.StateHasChanged += StateHasChanged,
            () => this.Busy.StateHasChanged -= StateHasChanged);
    }

    private RenderFragment GetDefaultBusyContent()
    {
        // Making a lambda to do the content of the render fragment is otherwise identical to making the same
        // fragment in markup in the html.
        // ...its a passthrough... we're adding the busy text.

        return builder =>
        {
            builder.AddMarkupContent(1, "<span class=\"spinner-grow spinner-grow-sm\" role=\"status\" aria-hidden=\"true\"></span> ");
            builder.AddContent(2, this.Busy.Text);
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        // The caller's unmatched attributes are spread first, and Blazor lets the last attribute
        // of a given name win, so the disabled attribute below overrides any disabled the caller
        // passes.
        builder.AddMultipleAttributes(1, AllOtherAttributes);
        // A true value renders a bare disabled attribute, and false leaves it out.
        builder.AddAttribute(2, "disabled", IsDisabled);
        builder.AddContent(3, ActualContent);
        builder.CloseElement();
    }
}
