// Stand-in for the Serilog.Sinks.BrowserConsole package, which no registry here serves: only the
// members NorreVio's client calls. Writes each event, errors included, as a line of text to
// Console.Out, which Blazor WebAssembly forwards to the browser's console; what goes to
// Console.Error it takes for a crash and shows its error bar.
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
        Console.Out.WriteLine(writer.ToString().TrimEnd());
    }
}
