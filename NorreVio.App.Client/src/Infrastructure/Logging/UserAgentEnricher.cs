/*
 * Adds a ClientAgent property to log events from a static value set through SetUserAgent; events
 * logged before it is set carry no such property.
 */
using Serilog.Core;
using Serilog.Events;

namespace NorreVio.App.Client.Infrastructure.Logging;

internal class UserAgentEnricher : ILogEventEnricher
{
    private static string? _userAgent;

    #region ILogEventEnricher Members

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        if (_userAgent == null)
        {
            return;
        }

        logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("ClientAgent", _userAgent));
    }

    #endregion

    public static void SetUserAgent(string userAgent)
    {
        _userAgent = userAgent;
    }
}
