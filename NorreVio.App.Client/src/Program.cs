/*
 * Starts the WebAssembly client in a fixed order. It reads the browser location through the JS
 * runtime, sets up logging from it, and fetches ClientAppSettings from /bff/configuration. Then it
 * registers services and builds the host. After the build, it feeds the user agent and
 * authentication changes into log enrichers, starts the SignalR message pump, activates required
 * services and runs the host. Services are mostly singletons, and Blazored local storage's scoped
 * registrations are promoted to singletons to match. Any exception is logged as fatal instead of
 * being rethrown.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Reflection;
using Blazor.Analytics;
using Blazor.Analytics.Abstractions;
using Blazor.Analytics.GoogleAnalytics;
using Blazored.LocalStorage;
using Blazored.Modal;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.JSInterop;
using Microsoft.JSInterop.WebAssembly;
using Newtonsoft.Json;
using NodaTime;
using Serilog;
using Serilog.Extensions.Logging;
using NorreVio.App.Client;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Infrastructure.Authentication;
using NorreVio.App.Client.Infrastructure.Cookies;
using NorreVio.App.Client.Infrastructure.Logging;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.App.Client.Services;
using NorreVio.App.Client.Services.CsvConversion;
using NorreVio.App.Client.ServiceProviderModules;
using NorreVio.Common;
using NorreVio.Common.Configuration;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.SignatureHtmlGeneration;
using PageTitle = NorreVio.App.Client.Services.PageTitle;

namespace NorreVio.App.Client;

public class Program
{
    public static async Task Main(string[] args)
    {
        try
        {
            var browserUrl = await GetBrowserUrl();

            // Logging is bootstrapped before the settings fetch, so a failure loading
            // configuration reaches the Log.Fatal below through the real logger.
            LogBootstrapper.Bootstrap(browserUrl);

            var settings = await LoadConfiguration(browserUrl);

            var builder = WebAssemblyHostBuilder.CreateDefault(args);

            // Passing false for dispose leaves the static logger owned by Serilog's Log rather
            // than by the host's logging.
            builder.Logging.AddSerilog(Log.Logger, false);

            builder.Services.RegisterAssemblyModules(typeof(Program).Assembly);

            builder.Services.AddSingleton<Serilog.ILogger>(_ => Log.Logger);

            builder.Services.AddSingleton(settings);
            // The sections are registered as their own services so consumers can depend on just
            // one. The analytics factory below resolves GoogleConfiguration from the container.
            builder.Services.AddSingleton(settings.ApiEndpoint);
            builder.Services.AddSingleton(settings.AppEndpoint);
            builder.Services.AddSingleton(settings.GoogleSettings);
            builder.Services.AddSingleton<JwtSecurityTokenHandler>();
            builder.Services.AddSingleton<AuthTokenProvider>();

            // The client is built lazily on first resolve, reading the host's base address at that
            // point, so default requests go to the app's own origin.
            builder.Services.AddSingleton(_ => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });

            builder.Services.AddBlazoredModal();
            builder.Services.AddBlazoredLocalStorage();

            // This must follow AddBlazoredLocalStorage, because it only rewrites registrations
            // that are already in the collection.
            PromoteBlazoredLocalStorageServicesToSingleton(builder.Services);

            builder.Services.AddOptions();
            builder.Services.AddAuthorizationCore();
            builder.Services.AddSingleton<SignedInUserEnricher>();
            builder.Services.AddSingleton<ISignatureHtmlGenerator, SignatureHtmlGenerator>();
            builder.Services.AddSingleton<PageTitle>();
            builder.Services.AddSingleton<BrowserCookies>();
            builder.Services.AddSingleton<NorreVioAuthenticationStateProvider>();
            // Both service types resolve to the same instance, so code using either sees the same
            // authentication state and events.
            builder.Services.AddSingleton<AuthenticationStateProvider>(sp =>
                sp.GetRequiredService<NorreVioAuthenticationStateProvider>());
            builder.Services.AddSingleton<SignatureSpreadsheetCsvSerializer>();
            builder.Services.AddSingleton<IClock>(SystemClock.Instance);
            builder.Services.AddSingleton<SignalRMessagePump>();
            
            builder.Services.AddSingleton<ITrackingNavigationState, TrackingNavigationState>();
            builder.Services.AddSingleton<IAnalytics>(sp =>
            {
                // The analytics id comes from the server-loaded settings, which is why this is a
                // factory rather than a plain registration.
                var analytics = new GoogleAnalyticsStrategy(sp.GetRequiredService<IJSRuntime>());
                var googleSettings = sp.GetRequiredService<GoogleConfiguration>();
                analytics.Configure(googleSettings.GoogleAnalyticsId, debugMode: false);
                return analytics;
            });
            
            builder.RootComponents.Add<App>("#app");

            var webAssemblyHost = builder.Build();

            // Both calls need the built container, so they run after Build and before RunAsync.
            await ConfigureLogging(webAssemblyHost);
            await ConfigureSignalR(webAssemblyHost);
            
            webAssemblyHost.Services.ActivateRequiredServices();

            Log.Information("Application online");
            
            await webAssemblyHost.RunAsync();
        }
        catch (Exception ex)
        {
            // A failure during startup or while running is logged, not rethrown, so Main still
            // reaches the final delay.
            Log.Fatal(ex, "An unhandled application error occurred.");
        }
        finally
        {
            Log.Information("Application shutting down");
        }
        
        // ensure any simple async stuff running on background threads has time to finish before exiting..
        await Task.Delay(TimeSpan.FromSeconds(5));
    }
    
    /// <summary>
    /// Replaces every scoped descriptor whose service type is declared in the Blazored local
    /// storage assembly with a singleton of the same implementation type. This lets singletons take
    /// it as a dependency. A descriptor registered by factory or instance has no ImplementationType
    /// and fails AssertNotNull.
    /// </summary>
    private static void PromoteBlazoredLocalStorageServicesToSingleton(IServiceCollection services)
    {
        var blazoredLocalStorageAssembly = typeof(ILocalStorageService).Assembly;

        var blazoredLocalStorageRelatedServiceDescriptors = services
            .Where(d => d.Lifetime == ServiceLifetime.Scoped && d.ServiceType.Assembly == blazoredLocalStorageAssembly)
            .ToArray();

        foreach (var descriptor in blazoredLocalStorageRelatedServiceDescriptors)
        {
            services.Replace(ServiceDescriptor.Singleton(descriptor.ServiceType, descriptor.ImplementationType.AssertNotNull()));
        }
    }

    private static async Task<ClientAppSettings> LoadConfiguration(string browserUrl)
    {
        Console.WriteLine("Bootstrapping configuration...");
        
        // The absolute path discards any path in browserUrl, as in LogBootstrapper.
        var configurationUrl = new Uri(new Uri(browserUrl), "/bff/configuration");
        
        // A standalone client is used because the container does not exist yet. It is disposed
        // when the method returns.
        using var client = new HttpClient();
        Console.WriteLine($"Loading configuration from {configurationUrl}");
        // A non-success status makes GetStringAsync throw, which ends in Main's fatal log. A JSON
        // body of null yields a null result.
        var result = JsonConvert.DeserializeObject<ClientAppSettings>(await client.GetStringAsync(configurationUrl));
        
        Console.WriteLine("Bootstrapping configuration complete.");
        return result;
    }

    private static async Task<string> GetBrowserUrl()
    {
        // The injectable IJSRuntime isn't available yet at this point, so the runtime's static
        // instance is reached through reflection to read the browser location for the logger.
        var type = Type.GetType("Microsoft.AspNetCore.Components.WebAssembly.Services.DefaultWebAssemblyJSRuntime, Microsoft.AspNetCore.Components.WebAssembly")
            .AssertNotNull();
        var field = type.GetField("Instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
            .AssertNotNull();
        var jsRuntime = field.GetValue(null).AssertNotNull();
        // getLocation is a JS function the host page must provide. Its string is the base for both
        // the ingest and configuration URLs.
        return await ((WebAssemblyJSRuntime)jsRuntime).InvokeAsync<string>("getLocation");
    }

    private static async Task ConfigureLogging(WebAssemblyHost webAssemblyHost)
    {
        // This keeps the method async. Everything after it runs synchronously.
        await Task.CompletedTask;
        
        {
            var jsRuntime = webAssemblyHost.Services.GetRequiredService<IJSRuntime>() as IJSInProcessRuntime;
            // The synchronous in-process call reads the user agent once, at startup.
            var userAgent = jsRuntime!.Invoke<string>("UserAgent.get");
            UserAgentEnricher.SetUserAgent(userAgent);
        }

        var authenticationStateProvider = webAssemblyHost.Services.GetRequiredService<AuthenticationStateProvider>();

        // The enricher is updated only when a change event fires, not from the state already
        // current at startup.
        authenticationStateProvider.AuthenticationStateChanged += async authenticationStateTask =>
        {
            var authenticationState = await authenticationStateTask;
            SignedInUserEnricher.SetCurrentIdentity(authenticationState.User.Identity);
        };
    }

    private static async Task ConfigureSignalR(WebAssemblyHost webAssemblyHost)
    {
        var signalRMessagePump = webAssemblyHost.Services.GetRequiredService<SignalRMessagePump>();
        // Awaited before the host runs, so a failed start aborts startup and is logged as fatal.
        await signalRMessagePump.StartAsync();
    }
}
