// Stand-in for the Serilog.Sinks.BrowserHttp package, which no registry here serves: only the
// members NorreVio's client calls. Collects events and POSTs them in batches to requestUri as
// newline-delimited compact JSON (CLEF), one line per event. Everything is asynchronous: the
// browser has one thread, so nothing here waits on a task.
using System.Text;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;
using Serilog.Formatting.Compact;

namespace Serilog;

public static class BrowserHttpLoggerConfigurationExtensions
{
    /// <summary>
    /// controlLevelSwitch is the switch the logger's minimum level is controlled by. The stand-in
    /// takes it, but never changes its level.
    /// </summary>
    public static LoggerConfiguration BrowserHttp(
        this LoggerSinkConfiguration sinkConfiguration,
        string requestUri,
        LoggingLevelSwitch? controlLevelSwitch = null) =>
        sinkConfiguration.Sink(new BrowserHttpSink(new Uri(requestUri), new HttpClient()));
}

internal sealed class BrowserHttpSink : ILogEventSink
{
    private static readonly TimeSpan FlushDelay = TimeSpan.FromMilliseconds(500);
    private const int MaxEventsPerRequest = 100;

    private readonly Uri _requestUri;
    private readonly HttpClient _httpClient;
    private readonly CompactJsonFormatter _formatter = new();
    private readonly Queue<string> _pending = new();
    private readonly object _lock = new();
    private bool _flushScheduled;

    public BrowserHttpSink(Uri requestUri, HttpClient httpClient)
    {
        _requestUri = requestUri;
        _httpClient = httpClient;
    }

    public void Emit(LogEvent logEvent)
    {
        var line = new StringWriter();
        _formatter.Format(logEvent, line);

        lock (_lock)
        {
            _pending.Enqueue(line.ToString());
            if (_flushScheduled) return;
            _flushScheduled = true;
        }

        _ = FlushAfterDelayAsync();
    }

    /// <summary>
    /// Sends what has gathered after a short delay, and goes on until nothing is left. Failures are
    /// reported to SelfLog and the batch is dropped.
    /// </summary>
    private async Task FlushAfterDelayAsync()
    {
        await Task.Delay(FlushDelay).ConfigureAwait(false);

        while (true)
        {
            var body = new StringBuilder();
            lock (_lock)
            {
                if (_pending.Count == 0)
                {
                    _flushScheduled = false;
                    return;
                }

                for (var i = 0; i < MaxEventsPerRequest && _pending.Count > 0; i++)
                    body.Append(_pending.Dequeue());
            }

            try
            {
                using var content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
                using var response = await _httpClient.PostAsync(_requestUri, content).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    SelfLog.WriteLine("Posting log events to {0} answered {1}", _requestUri, (int)response.StatusCode);
            }
            catch (Exception exception)
            {
                SelfLog.WriteLine("Posting log events to {0} failed: {1}", _requestUri, exception);
            }
        }
    }
}
