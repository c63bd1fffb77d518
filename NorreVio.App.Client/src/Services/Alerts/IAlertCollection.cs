/*
 * Holds user alerts, adds them by severity, dismisses them by sequence number, and signals
 * changes.
 */
namespace NorreVio.App.Client.Services.Alerts;

public interface IAlertCollection
{
    IReadOnlyCollection<Alert> Alerts { get; }
    void Notify(Severity severity, string message);
    void Dismiss(int sequenceNumber);
    event Action StateHasChanged;
}
