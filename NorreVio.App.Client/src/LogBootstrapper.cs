/*
 * Builds the global Serilog logger from the browser's address alone. It writes to the browser
 * console and posts events over HTTP to the same origin. Each event gets application, version,
 * commit hash, per-run instance id, user agent and signed-in user properties, and a noise filter
 * runs before the sinks.
 */
using Serilog;
using Serilog.Core;
using Serilog.Events;
using NorreVio.App.Client.Infrastructure.Logging;
using NorreVio.Common;

namespace NorreVio.App.Client;

/// <summary>
/// Sets up logging before the configuration settings have been loaded from the server.
/// Assumes the log ingestion endpoint is @ /ingest.
/// </summary>
public static class LogBootstrapper
{
    public static void Bootstrap(string browserUrl)
    {
        var ingestUrl = new Uri(new Uri(browserUrl), "/ingest");
        
        Console.WriteLine("Constructing logger");

        // The same switch sets the logger's minimum level and is passed to the HTTP sink as its
        // control switch, so the level can change after startup. It starts at Verbose.
        var logLevelSwitch = new LoggingLevelSwitch(LogEventLevel.Verbose);
        
        var logger = new LoggerConfiguration()
            .MinimumLevel.Verbose()
            .MinimumLevel.ControlledBy(logLevelSwitch)
            .WriteTo.BrowserConsole()
            .WriteTo.BrowserHttp(
                controlLevelSwitch: logLevelSwitch,
                requestUri: ingestUrl.ToString())
            .Enrich.FromLogContext()
            .Enrich.WithProperty("Application", ApplicationInfo.AssemblyName.Name)
            .Enrich.WithProperty("ApplicationVersion", ApplicationInfo.AssemblyName.Version)
            .Enrich.WithProperty("CommitHash", ApplicationInfo.CommitHash)
            .Enrich.WithProperty("InstanceId", Guid.NewGuid().ToString("n"))
            .Enrich.With<UserAgentEnricher>()
            .Enrich.With<SignedInUserEnricher>()
            .Filter.With<NoiseReductionFilter>()
            .CreateLogger();

        logger.Verbose("Constructed logger");
        // The static logger is replaced only after it is fully built. Program's Log calls,
        // including the fatal handler, depend on this having run.
        Log.Logger = logger;
    }
}
