/*
 * Builds IApiClient instances that call the configured API endpoint through the shared HttpClient,
 * giving each one a callback that asks AuthTokenProvider for a bearer token and a logger tagged
 * with IApiClient. Each client it creates also gets a pre-request handler. That handler adds an
 * X-Correlation-Id header and reports the request URI to analytics as a navigation.
 */
using System.Net.Http.Headers;
using Blazor.Analytics;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using NodaTime;
using Serilog;
using NorreVio.Api.Client;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Infrastructure.Authentication;
using static NorreVio.App.Client.Shared.Busy;
using NorreVio.Common;

namespace NorreVio.App.Client;

public class ApiClientFactory
{
    private readonly IAnalytics _analytics;
    private readonly AuthTokenProvider _authTokenProvider;
    private readonly HttpClient _httpClient;
    private readonly ILogger _logger;
    private readonly ClientAppSettings _settings;

    public ApiClientFactory(ClientAppSettings settings,
        HttpClient httpClient,
        AuthTokenProvider authTokenProvider,
        ILogger logger,
        IAnalytics analytics)
    {
        _settings = settings;
        _httpClient = httpClient;
        _authTokenProvider = authTokenProvider;
        _logger = logger;
        _analytics = analytics;
    }
    /// <summary>
    /// Each call builds a new client and attaches its own subscription to the handler below.
    /// Clients made directly through ApiClientBuilder get neither the header nor the tracking.
    /// </summary>
    public IApiClient Create()
    {
        var apiClientLogger = _logger.ForContext<IApiClient>();

        var apiClient = new ApiClientBuilder()
            .WithEndpoint(_settings.ApiEndpoint.Endpoint)
            .WithHttpClient(_httpClient)
            .WithBearerTokenCallback(async ct => await _authTokenProvider.TryGetAuthToken(ct))
            .WithLogger(apiClientLogger)
            .Build();

        apiClient.OnBeforeHttpRequest += OnBeforeHttpRequest;

        return apiClient;
    }
    /// <summary>
    /// A request with no URI is left untouched, so it gets no correlation header and is not
    /// tracked.
    /// </summary>
    private async Task OnBeforeHttpRequest(HttpRequestMessage httpRequestMessage, CancellationToken cancellationToken)
    {
        if (httpRequestMessage.RequestUri is null)
            return;

        // A null correlation id still adds the header, with an empty value.
        httpRequestMessage.Headers.Add("X-Correlation-Id", CorrelationId.Value ?? string.Empty);

        // Every API request URI is reported as a navigation, not just page changes.
        await _analytics.TrackNavigation(httpRequestMessage.RequestUri.ToString());
    }
}
