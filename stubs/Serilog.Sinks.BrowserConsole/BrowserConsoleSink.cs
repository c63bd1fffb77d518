// Stand-in for the Serilog.Sinks.BrowserConsole package, which no registry here serves: only the
// members NorreVio's client calls. Writes each event as a line of text to Console, which Blazor
// WebAssembly forwards to the browser's console (Console.Error for errors).
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;

namespace Serilog;

public static class BrowserConsoleLoggerConfigurationExtensions
{
    public static LoggerConfiguration BrowserConsole(this LoggerSinkConfiguration sinkConfiguration) =>
        sinkConfiguration.Sink(new BrowserConsoleSink());
}

internal sealed class BrowserConsoleSink : ILogEventSink
{
    private const string OutputTemplate = "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}";

    private readonly MessageTemplateTextFormatter _formatter = new(OutputTemplate);

    public void Emit(LogEvent logEvent)
    {
        var writer = new StringWriter();
        _formatter.Format(logEvent, writer);
        var text = writer.ToString().TrimEnd();

        if (logEvent.Level >= LogEventLevel.Error)
            Console.Error.WriteLine(text);
        else
            Console.Out.WriteLine(text);
    }
}
