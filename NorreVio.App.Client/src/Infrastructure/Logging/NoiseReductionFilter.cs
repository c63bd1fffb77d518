/*
 * Drops routine Serilog events coming from Blazor's Renderer and the default authorization
 * service, identified by the SourceContext property. Warnings and above always pass, as do events
 * without a string SourceContext.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.RenderTree;
using Serilog.Core;
using Serilog.Events;

namespace NorreVio.App.Client.Infrastructure.Logging;

public class NoiseReductionFilter : ILogEventFilter
{
    #region ILogEventFilter Members

    public bool IsEnabled(LogEvent logEvent)
    {
        if (IsImportant(logEvent))
        {
            return true;
        }

        logEvent.Properties.TryGetValue("SourceContext", out var sourceContextValue);
        // Loggers created with ForContext<T> store the full type name here as a scalar, and the
        // comparison below is exact, so only those two type names match.
        var sourceContext = ((sourceContextValue as ScalarValue)?.Value as string);

        if (sourceContext == null)
            return true;

        if (_noisyComponents.Contains(sourceContext))
            return false;

        return true;
    }

    #endregion

    private static bool IsImportant(LogEvent logEvent)
    {
        return logEvent.Level is LogEventLevel.Warning or LogEventLevel.Error or LogEventLevel.Fatal;
    }

    private static readonly string[] _noisyComponents =
    {
        typeof(Renderer).FullName!,
        typeof(DefaultAuthorizationService).FullName!,
    };

    public NoiseReductionFilter()
    {
    }
}
