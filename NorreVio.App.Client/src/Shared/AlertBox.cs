/*
 * Renders the injected alert collection as a stack of dismissible Bootstrap alerts and re-renders
 * whenever the collection raises its change event. Each alert's severity picks both its colour
 * class and its icon, and any unlisted severity is shown as an error. A close button hands that
 * alert's sequence number back to the collection, and the next change event redraws the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.App.Client.Services.Alerts;
using System.Linq;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorreVio.App.Client.Shared;

public class AlertBox : SafeComponentBase
{
    [Inject]
    protected IAlertCollection AlertCollection { get; set; }

    /// <summary>
    /// True as soon as the collection holds one alert; it drives the outer box's display class.
    /// </summary>
    protected bool IsVisible => AlertCollection.Alerts.Any();

    private void Close(int sequenceNumber)
    {
        AlertCollection.Dismiss(sequenceNumber);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The first lambda subscribes this component's StateHasChanged to the collection's change
        // event and the second removes the same handler, so a new or dismissed alert queues a
        // re-render here.
        DoNowThen.UndoOnDispose(
            () => this.AlertCollection.StateHasChanged += StateHasChanged,
            () => this.AlertCollection.StateHasChanged -= StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "norrevio-alert-box");
        // A null value makes Blazor leave out the class attribute, so the box carries d-block only
        // while alerts exist.
        builder.AddAttribute(2, "class", IsVisible ? "d-block" : null);
        {
            foreach (var alert in AlertCollection.Alerts)
            {
                var alertCss = alert.Severity switch
                {
                    Severity.Information => "alert-success",
                    Severity.Warning => "alert-warning",
                    Severity.Error => "alert-danger",
                    _ => "alert-danger"
                };

                var iconCss = alert.Severity switch
                {
                    Severity.Information => "bi bi-info-circle",
                    Severity.Warning => "bi bi-exclamation-circle",
                    Severity.Error => "bi bi-exclamation-octagon",
                    _ => "bi bi-exclamation-octagon"
                };

                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", $"alert {alertCss} alert-dismissible fade show mx-5");
                builder.AddAttribute(5, "role", "alert");
                // Keying by sequence number lets the diff match each alert to its own element, so
                // dismissing the second of three removes that element instead of rewriting the
                // later ones in place.
                builder.SetKey($"alert-{alert.SequenceNumber}");
                builder.OpenElement(6, "i");
                builder.AddAttribute(7, "class", iconCss);
                builder.CloseElement();
                builder.AddContent(8, " ");
                builder.AddContent(9, alert.Message);
                builder.AddMarkupContent(10, "\n\n            ");
                builder.OpenElement(11, "button");
                builder.AddAttribute(12, "type", "button");
                builder.AddAttribute(13, "class", "btn-close");
                builder.AddAttribute(14, "aria-label", "Close");
                // The foreach variable is fresh on each iteration, so each lambda closes over its
                // own alert and the button dismisses only that one.
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(alert.SequenceNumber)));
                builder.CloseElement();
                builder.CloseElement();
                
            }
        }
        builder.CloseElement();
    }
}
