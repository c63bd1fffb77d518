// Stand-in for the SerilogTimings package, which no registry here serves: only the members
// NorreVio's code calls.
using Serilog;

namespace SerilogTimings.Extensions;

public static class LoggerOperationExtensions
{
    /// <summary>
    /// Starts timing an operation that logs once: completed, or abandoned when disposed first.
    /// </summary>
    public static Operation BeginOperation(this ILogger logger, string messageTemplate, params object?[] args) =>
        new(logger, messageTemplate, args);
}
