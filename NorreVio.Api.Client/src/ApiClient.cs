/*
 * Sends typed commands and requests to an HTTP API as JSON and turns each reply back into the
 * typed response. Every call takes its route and HTTP method from the message type through the
 * routing extensions and resolves the route against the base endpoint. It then attaches a bearer
 * token unless the type is exempt, runs the before hook, sends, and runs the after hook. Finally
 * it either deserializes a successful body or throws a user or server error exception. The timing
 * operation spans the whole call and is completed only on success, so a failed call is logged as
 * abandoned when it is disposed.
 */
namespace NorreVio.Api.Client;

using Common;
using Common.Serialization;
using Contracts;
using Contracts.Authentication;
using Contracts.Person;
using Newtonsoft.Json;
using SerilogTimings;
using SerilogTimings.Extensions;

using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;

internal class ApiClient : IApiClient, IAsyncDisposable
{
    /// <summary>
    /// Message types for which SetBearerTokenIfAvailable returns at once, so they go out with no
    /// Authorization header and the token callback is not called for them.
    /// </summary>
    private static readonly IReadOnlyCollection<Type> _operationTypesNotRequiringBearerToken = new[]
    {
        typeof(SignUpCommandV1),
        typeof(SignInRequestV1),
        typeof(RefreshTokensRequestV1)
    };

    private readonly Uri _apiEndpoint;
    /// <summary>
    /// Called once for each non-exempt send; a null result leaves the request without a token
    /// instead of failing.
    /// </summary>
    private readonly Func<CancellationToken, Task<string>> _bearerTokenFunc;
    private readonly HttpClient _httpClient;
    private readonly Serilog.ILogger _logger;
    private readonly ApiClientSerializer _serializer;

    internal ApiClient(HttpClient httpClient, Uri apiEndpoint, Func<CancellationToken, Task<string>> bearerTokenFunc,
        Serilog.ILogger logger)
    {
        _httpClient = httpClient;
        _bearerTokenFunc = bearerTokenFunc;
        _apiEndpoint = apiEndpoint;
        _logger = logger.ForContext<ApiClient>();
        _serializer = new ApiClientSerializer();
    }

    /// <summary>
    /// Commands always carry a JSON body, whatever HTTP method their type declares.
    /// </summary>
    public async Task<TResponse> Do<TCommand, TResponse>(ICommand<TCommand, TResponse> command, CancellationToken cancellationToken)
        where TCommand : ICommand<TCommand, TResponse>
        where TResponse : IResponse
    {
        var route = command.RouteFor();
        var method = command.MethodFor();
        var uri = ConstructUri(route);
        using var sendOperation =
            _logger.BeginOperation("API {HttpMethod} {MessageType} to {RequestUri}", method, typeof(TCommand), uri);
        var json = _serializer.ToJson<ICommand<TCommand, TResponse>>(command);
        using var httpRequest = new HttpRequestMessage(method, uri) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
        await SetBearerTokenIfAvailable(typeof(TCommand), httpRequest, cancellationToken);
        // With no subscribers the null-conditional yields a completed task; with several, only the
        // task of the last handler is awaited, since a multicast delegate returns the last result.
        await (OnBeforeHttpRequest?.Invoke(httpRequest, cancellationToken) ?? Task.CompletedTask);
        // The before hook has already seen the request with its Authorization header set, so it
        // can inspect or replace it.
        using var httpResponse = await _httpClient.SendAsync(httpRequest, cancellationToken);
        // The after hook runs before the status is checked, so it also sees error responses.
        await (OnAfterHttpResponse?.Invoke(httpResponse, cancellationToken) ?? Task.CompletedTask);
        var responseSerialized = await ReadSuccessfulResponseOrThrow(httpResponse);
        var response = _serializer.FromJson<TResponse>(responseSerialized);
        // Reached only when nothing above threw; otherwise disposal of the operation records it as
        // abandoned.
        sendOperation.Complete();
        return response;
    }

    public async Task<TResponse> Request<TRequest, TResponse>(IRequest<TRequest, TResponse> request, CancellationToken cancellationToken)
        where TRequest : IRequest<TRequest, TResponse>
        where TResponse : IResponse
    {
        var route = request.RouteFor();
        var method = request.MethodFor();
        var uri = ConstructUri(route);
        using var sendOperation =
            _logger.BeginOperation("API {HttpMethod} {MessageType} to {RequestUri}", method, typeof(TRequest), uri);
        using var httpRequest = new HttpRequestMessage(method, uri);
        // GET requests are sent without a body; any other method carries the request serialized as
        // JSON.
        if (method != System.Net.Http.HttpMethod.Get)
        {
            var json = _serializer.ToJson<IRequest<TRequest, TResponse>>(request);
            httpRequest.Content = new StringContent(json, Encoding.UTF8, "application/json");
        }

        // RefreshTokensRequestV1 is also in the exempt list, so the outcome is the same whether
        // this check or the list stops the token.
        if (typeof(TRequest) != typeof(RefreshTokensRequestV1))
            await SetBearerTokenIfAvailable(typeof(TRequest), httpRequest, cancellationToken);

        await (OnBeforeHttpRequest?.Invoke(httpRequest, cancellationToken) ?? Task.CompletedTask);
        using var httpResponse = await _httpClient.SendAsync(httpRequest, cancellationToken);
        await (OnAfterHttpResponse?.Invoke(httpResponse, cancellationToken) ?? Task.CompletedTask);
        var responseSerialized = await ReadSuccessfulResponseOrThrow(httpResponse);
        var response = _serializer.FromJson<TResponse>(responseSerialized);
        sendOperation.Complete();
        return response;
    }

    /// <summary>
    /// Nothing is released here; the HttpClient comes from outside and is left to whoever supplied
    /// it.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await Task.CompletedTask;
    }

    public event Func<HttpRequestMessage, CancellationToken, Task>? OnBeforeHttpRequest;

    public event Func<HttpResponseMessage, CancellationToken, Task>? OnAfterHttpResponse;

    private async Task SetBearerTokenIfAvailable(Type operationType, HttpRequestMessage httpRequest,
        CancellationToken cancellationToken)
    {
        // Contains matches the exact runtime type, so a subclass of an exempt type still gets a
        // token.
        if (_operationTypesNotRequiringBearerToken.Contains(operationType)) return;

        var bearerToken = await _bearerTokenFunc(cancellationToken);
        if (bearerToken != null)
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
        else
            _logger.Verbose("No bearer token currently available for request to {RequestUri}.", httpRequest.RequestUri);
    }

    private async Task<string> ReadSuccessfulResponseOrThrow(HttpResponseMessage httpResponse)
    {
        // The body is read before the status check so it serves both as the result and as error
        // detail.
        var rawResponse = await httpResponse.Content.ReadAsStringAsync();
        if (httpResponse.IsSuccessStatusCode) return rawResponse;

        var statusCode = (int)httpResponse.StatusCode;
        ProblemDetails? problem = null;
        try
        {
            if (!string.IsNullOrWhiteSpace(rawResponse)) problem = _serializer.FromJson<ProblemDetails>(rawResponse);
        }
        catch (JsonException)
        {
            // A body that is not a problem in JSON, such as a gateway's HTML error page, is kept as the detail below.
        }

        // Used when the body is empty, whitespace, not valid JSON or deserializes to null; it
        // keeps the reason phrase and the raw body as detail.
        problem ??= new ProblemDetails("API call failed", httpResponse.ReasonPhrase ?? string.Empty, statusCode, rawResponse,
            string.Empty, new Dictionary<string, object>());
        // A 404 gives a user error and a 503 a server error; any other non-success status,
        // including 3xx, also falls through to the server error.
        if (statusCode is >= 400 and < 500)
            throw new UserErrorApiClientException(problem, rawResponse);

        throw new ServerErrorApiClientException(problem, rawResponse);
    }

    private Uri ConstructUri(string route)
    {
        // Standard relative resolution: with a base path ending /api/ the route people/1 becomes
        // /api/people/1, but with /api it becomes /people/1, and a route starting with / replaces
        // the whole path.
        return new Uri(_apiEndpoint, route);
    }
}
