/*
 * Shows a small spinner with a tooltip whenever the injected SignalRMessagePump's connection state
 * is anything other than Connected. OnInitialized subscribes to the pump's ConnectionStateChanged
 * event. The unsubscription is passed to DoNowThen.UndoOnDispose as the matching second action.
 * Each state change triggers a re-render through InvokeAsync, and BuildRenderTree renders nothing
 * while the connection is up.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.App.Client.Pages;

namespace NorreVio.App.Client.Shared;

public class SignalRConnectionWarning : SafeComponentBase
{
    private bool   IsVisible => SignalRMessagePump.ConnectionState != HubConnectionState.Connected;
    /// <summary>
    /// The tooltip is just the enum name, so while reconnecting the hidden text reads
    /// "Reconnecting...".
    /// </summary>
    private string ToolTip   => $"{SignalRMessagePump.ConnectionState}";

    [Inject]
    protected SignalRMessagePump SignalRMessagePump { get; set; } = null!;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        DoNowThen.UndoOnDispose(
            () => { SignalRMessagePump.ConnectionStateChanged += OnMessagePumpConnectionStateChanged; },
            () => { SignalRMessagePump.ConnectionStateChanged -= OnMessagePumpConnectionStateChanged; });
    }

    private void OnMessagePumpConnectionStateChanged(HubConnectionState connectionState)
    {
        // InvokeAsync moves the re-render onto the renderer's context, since the event may be
        // raised from elsewhere. The new state itself is read back from the pump during rendering.
        InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!IsVisible)
            return;

        builder.OpenComponent<Tooltip>(0);
        builder.AddComponentParameter(1, "Title", ToolTip);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            // The role and the visually hidden text let screen readers announce the connection
            // state that the spinner shows visually.
            content.OpenElement(3, "div");
            content.AddAttribute(4, "class", "ms-3 spinner-border spinner-border-sm text-info");
            content.AddAttribute(5, "role", "status");
            content.AddAttribute(6, "title", ToolTip);
            content.OpenElement(7, "span");
            content.AddAttribute(8, "class", "visually-hidden");
            content.AddContent(9, ToolTip);
            content.AddContent(10, "...");
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
