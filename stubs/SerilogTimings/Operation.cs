// Stand-in for the SerilogTimings package, which no registry here serves: only the members
// NorreVio's code calls. An operation logs its outcome and elapsed time once.
using System.Diagnostics;
using Serilog;
using Serilog.Events;

namespace SerilogTimings;

public class Operation : IDisposable
{
    private readonly ILogger _logger;
    private readonly string _messageTemplate;
    private readonly object?[] _args;
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
    private Exception? _exception;
    private bool _done;

    internal Operation(ILogger logger, string messageTemplate, object?[] args)
    {
        _logger = logger;
        _messageTemplate = messageTemplate;
        _args = args;
    }

    public void Complete() => Write(LogEventLevel.Information, "completed");

    public void Abandon() => Write(LogEventLevel.Warning, "abandoned");

    public Operation SetException(Exception exception)
    {
        _exception = exception;
        return this;
    }

    public void Dispose() => Abandon();

    private void Write(LogEventLevel level, string outcome)
    {
        if (_done) return;
        _done = true;
        _logger.Write(level, _exception, $"{_messageTemplate} {{Outcome}} in {{Elapsed:0.0}} ms",
            _args.Append(outcome).Append(_stopwatch.Elapsed.TotalMilliseconds).ToArray());
    }
}
