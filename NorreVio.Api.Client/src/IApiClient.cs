/*
 * Public contract for sending commands and requests and getting their typed responses, with
 * optional cancellation. Its two events let callers inspect or change each outgoing HTTP request
 * and each response before it is checked.
 */
namespace NorreVio.Api.Client;

using Contracts;
using System.Net.Http.Headers;

public interface IApiClient
{
    Task<TResponse> Do<TCommand, TResponse>(ICommand<TCommand, TResponse> command, CancellationToken cancellationToken = default)
        where TCommand : ICommand<TCommand, TResponse>
        where TResponse : IResponse;

    Task<TResponse> Request<TRequest, TResponse>(IRequest<TRequest, TResponse> request,
        CancellationToken cancellationToken = default)
        where TRequest : IRequest<TRequest, TResponse>
        where TResponse : IResponse;

    event Func<HttpRequestMessage, CancellationToken, Task>? OnBeforeHttpRequest;

    event Func<HttpResponseMessage, CancellationToken, Task>? OnAfterHttpResponse;
}
