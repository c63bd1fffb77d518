/*
 * Keeps alerts in a lock-guarded list and gives each a rising sequence number that serves as its
 * id for Dismiss. After every change it publishes a fresh array snapshot in Alerts, then raises
 * StateHasChanged outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorreVio.App.Client.Services.Alerts;

public class AlertCollection : IAlertCollection
{
    public event Action? StateHasChanged;

    public IReadOnlyCollection<Alert> Alerts { get; private set; } = Array.Empty<Alert>();

    private readonly List<Alert> _alerts = new List<Alert>();
    private int _sequenceNumber;

    public void Notify(Severity severity, string message)
    {
        lock (_alerts)
        {
            var alert = new Alert(_sequenceNumber++, severity, message);
            _alerts.Add(alert);

            // A new array per change lets readers enumerate Alerts without taking the lock.
            Alerts = _alerts.ToArray();
        }

        StateHasChanged?.Invoke();
    }

    public void Dismiss(int sequenceNumber)
    {
        lock (_alerts)
        {
            var alert = _alerts.Where(a => a.SequenceNumber == sequenceNumber).FirstOrDefault();
            if (alert == null)
                return;

            _alerts.Remove(alert);
            Alerts = _alerts.ToArray();
        }

        StateHasChanged?.Invoke();
    }
}
