/*
 * Immutable alert; its constructor is internal, so only this assembly creates one, which is where
 * AlertCollection assigns the sequence number.
 */
namespace NorreVio.App.Client.Services.Alerts;

public class Alert
{
    internal Alert(int sequenceNumber, Severity severity, string message)
    {
        SequenceNumber = sequenceNumber;
        Severity = severity;
        Message = message;
    }

    public int SequenceNumber { get; }
    public Severity Severity { get; }
    public string Message { get; }
}
