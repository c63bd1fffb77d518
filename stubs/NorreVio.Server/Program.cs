// Stand-in of NorreVio's back end, for running the client locally: it serves the built Blazor client,
// its configuration (/bff/configuration) and log ingestion (/ingest), a sign-in page, the website's
// pages, the signatures' pages, images and QR codes, the API and the SignalR message bus, with
// everything held in memory for the run.
//   dotnet run --project stubs/NorreVio.Server --urls http://127.0.0.1:5080
// Settings (environment or command line): Payments:Enabled, Auth:AuthTokenSeconds,
// Ingest:MinimumLevel (Verbose, Debug, Information, ...; Debug unless set).
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorreVio.Common.Serialization;
using NorreVio.Server;

var builder = WebApplication.CreateBuilder(args);
// Serves the referenced client's files whatever the environment, not only in Development.
builder.WebHost.UseStaticWebAssets();
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.AspNetCore.DataProtection", LogLevel.Error);

var handlers = new Handlers();
AccountHandlers.Register(handlers);
BillingHandlers.Register(handlers);
OrganizationHandlers.Register(handlers);
ProfileHandlers.Register(handlers);
SignatureHandlers.Register(handlers);
TemplateHandlers.Register(handlers);

builder.Services.AddSingleton<Tokens>();
builder.Services.AddSingleton<State>();
builder.Services.AddSingleton(handlers);
builder.Services.AddSingleton<IUserIdProvider, SidUserIdProvider>();
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer();
builder.Services.AddOptions<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme)
    .Configure<Tokens>((options, tokens) =>
    {
        options.MapInboundClaims = false;
        options.TokenValidationParameters = tokens.Parameters();
        // The hub's WebSocket carries the token in the access_token query parameter.
        options.Events = new JwtBearerEvents
        {
            OnMessageReceived = ctx =>
            {
                if (ctx.Request.Path.StartsWithSegments("/hubs") && ctx.Request.Query["access_token"] is { Count: > 0 } token)
                    ctx.Token = token.ToString();
                return Task.CompletedTask;
            },
        };
    });
builder.Services.AddAuthorization();
builder.Services.AddSignalR()
    .AddNewtonsoftJsonProtocol(options => options.PayloadSerializerSettings = new SignalRSerializerSettings());

var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();

// The client's ClientAppSettings (read with JsonConvert's defaults): both endpoints are this server.
app.MapGet("/bff/configuration", (HttpContext ctx, IConfiguration configuration) =>
{
    var self = $"{ctx.Request.Scheme}://{ctx.Request.Host}/";
    var settings = new
    {
        ApiEndpoint = new { Endpoint = self },
        AppEndpoint = new { Endpoint = self },
        HostingDomain = ctx.Request.Host.Host,
        GoogleSettings = new { ClientId = "norrevio-stand-in", GoogleAnalyticsId = "G-XXXXXXXXXX" },
        StripePublishableClientKey = "pk_stand_in",
        PaymentsEnabled = configuration.GetValue("Payments:Enabled", false),
    };
    return Results.Content(JsonConvert.SerializeObject(settings), "application/json");
});

app.MapPost("/ingest", async (HttpContext ctx, IConfiguration configuration) =>
{
    var minimum = Ingest.Levels.IndexOf(configuration.GetValue("Ingest:MinimumLevel", "Debug")!);
    var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
    foreach (var line in body.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        Ingest.Print(line, minimum);
    return Results.NoContent();
});

SignInPage.Map(app);
WebsitePages.Map(app);
SignaturePages.Map(app);
app.MapHub<MessageBusHub>("/hubs/message-bus");
var operations = Api.Map(app);
app.MapFallbackToFile("index.html");

Console.WriteLine($"[server] NorreVio back-end stand-in: {handlers.Count} of {operations} API operations handled; client version {AppVersion.Client}");
app.Run();

namespace NorreVio.Server
{
    /// <summary>Prints the client's log events, which arrive as compact JSON (CLEF), one a line.</summary>
    public static class Ingest
    {
        public static readonly List<string> Levels = ["Verbose", "Debug", "Information", "Warning", "Error", "Fatal"];
        private static readonly string[] _short = ["VRB", "DBG", "INF", "WRN", "ERR", "FTL"];
        private static readonly Regex _hole = new(@"\{([@$]?)([A-Za-z0-9_]+)(?:,[^:}]*)?(?::[^}]*)?\}");
        private static readonly HashSet<string> _quiet = ["UserAgent", "ClientAgent", "CommitHash", "Application", "ApplicationVersion", "InstanceId"];

        public static void Print(string line, int minimum)
        {
            JObject e;
            try { e = JObject.Load(new JsonTextReader(new StringReader(line)) { DateParseHandling = DateParseHandling.None }); }
            catch (JsonException) { Console.WriteLine($"[client] (unreadable) {line}"); return; }

            var level = e.Value<string>("@l") ?? "Information";
            if (Levels.IndexOf(level) < minimum) return;
            var template = e.Value<string>("@mt") ?? e.Value<string>("@m") ?? "";
            var message = _hole.Replace(template, m => e[m.Groups[2].Value] is { } v ? Text(v) : m.Value);
            var used = _hole.Matches(template).Select(m => m.Groups[2].Value).ToHashSet();
            var rest = new JObject(e.Properties().Where(p => !p.Name.StartsWith('@') && !_quiet.Contains(p.Name) && !used.Contains(p.Name)));
            var time = DateTimeOffset.TryParse(e.Value<string>("@t"), out var t) ? t.ToString("HH:mm:ss.fff") : "";
            Console.WriteLine($"[client] {time} {_short[Levels.IndexOf(level) is var i and >= 0 ? i : 2]} {message}" +
                              (rest.Count > 0 ? " " + rest.ToString(Formatting.None) : ""));
            if (e.Value<string>("@x") is { } exception) Console.WriteLine(exception);
        }

        private static string Text(JToken v) => v.Type == JTokenType.String ? (string)v! : v.ToString(Formatting.None);
    }

    /// <summary>The version of the client build this server serves, which NewVersionNotification compares with its own.</summary>
    public static class AppVersion
    {
        public static Version Client { get; } = Read();

        private static Version Read()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "NorreVio.App.Client.dll");
            return (File.Exists(path) ? AssemblyName.GetAssemblyName(path).Version : null)
                   ?? Assembly.GetEntryAssembly()!.GetName().Version!;
        }
    }
}
