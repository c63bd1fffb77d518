using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.App.Client.Services.Alerts;
using System.Linq;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorreVio.App.Client.Shared;

/// <summary>
/// Shows every alert in the injected collection as a dismissible banner and re-renders whenever the
/// collection raises StateHasChanged.
/// </summary>
public class AlertBox : SafeComponentBase
{
    [Inject]
    protected IAlertCollection AlertCollection { get; set; }

    /// <summary>
    /// The container only gets the d-block class while at least one alert exists; with none, the
    /// class attribute is omitted.
    /// </summary>
    protected bool IsVisible => AlertCollection.Alerts.Any();

    private void Close(int sequenceNumber)
    {
        AlertCollection.Dismiss(sequenceNumber);
    }

    /// <summary>
    /// Subscribing through DoNowThen.UndoOnDispose ties the unsubscribe to disposal, so a disposed
    /// component is not asked to render by a long-lived collection.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        DoNowThen.UndoOnDispose(
            () => this.AlertCollection.StateHasChanged += StateHasChanged,
            () => this.AlertCollection.StateHasChanged -= StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "id", "norrevio-alert-box");
        __builder.AddAttribute(2, "class", IsVisible ? "d-block" : null);
        {
            foreach (var alert in AlertCollection.Alerts)
            {
                // Unknown severities fall back to the danger style, matching Error, so a new enum
                // value still looks like a failure.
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

                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", $"alert {alertCss} alert-dismissible fade show mx-5");
                __builder.AddAttribute(5, "role", "alert");
                // Keying by sequence number lets the renderer match banners across renders, so
                // dismissing one does not reuse another banner's element and its fade state.
                __builder.SetKey($"alert-{alert.SequenceNumber}");
                __builder.OpenElement(6, "i");
                __builder.AddAttribute(7, "class", iconCss);
                __builder.CloseElement();
                __builder.AddContent(8, " ");
                __builder.AddContent(9, alert.Message);
                __builder.AddMarkupContent(10, "\n\n            ");
                __builder.OpenElement(11, "button");
                __builder.AddAttribute(12, "type", "button");
                __builder.AddAttribute(13, "class", "btn-close");
                __builder.AddAttribute(14, "aria-label", "Close");
                // The lambda captures this iteration's alert, so each close button dismisses its
                // own sequence number.
                __builder.AddAttribute<MouseEventArgs>(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(alert.SequenceNumber)));
                __builder.CloseElement();
                __builder.CloseElement();
                
            }
        }
        __builder.CloseElement();
    }
}
