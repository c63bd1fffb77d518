/*
 * Alert severity levels, in the order Information, Warning, Error.
 */
namespace NorreVio.App.Client.Services.Alerts;

public enum Severity
{
    Information,
    Warning,
    Error
}
