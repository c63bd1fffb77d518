/*
 * Gathers the HTTP client, endpoint, token callback and logger through chained setters that each
 * return the same builder, then hands them to ApiClient in Build. No setting is checked, and a
 * logger left unset makes construction throw, because the constructor calls ForContext on it.
 */
namespace NorreVio.Api.Client;

public class ApiClientBuilder
{
    private Uri _apiEndpoint;
    private Func<CancellationToken, Task<string>> _bearerTokenCallback;
    private HttpClient _httpClient;
    private Serilog.ILogger _logger;

    public ApiClientBuilder WithHttpClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
        return this;
    }

    public ApiClientBuilder WithEndpoint(Uri apiEndpoint)
    {
        _apiEndpoint = apiEndpoint;
        return this;
    }

    public ApiClientBuilder WithBearerTokenCallback(Func<CancellationToken, Task<string>> bearerTokenCallback)
    {
        _bearerTokenCallback = bearerTokenCallback;
        return this;
    }

    public ApiClientBuilder WithLogger(Serilog.ILogger logger)
    {
        _logger = logger;
        return this;
    }

    /// <summary>
    /// Each call creates a new client that shares the same HttpClient and callback.
    /// </summary>
    public IApiClient Build()
    {
        return new ApiClient(_httpClient, _apiEndpoint, _bearerTokenCallback, _logger);
    }
}
