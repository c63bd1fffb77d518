/*
 * Wraps an inner HTTP handler and times each request with a SerilogTimings operation that logs the
 * method and URI. The synchronous and asynchronous paths behave the same way.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using SerilogTimings.Extensions;

namespace NorreVio.Common.Infrastructure;

public class LoggingHttpClientHandlerDecorator : DelegatingHandler
{
    private readonly ILogger _logger;

    public LoggingHttpClientHandlerDecorator(HttpMessageHandler inner, ILogger logger) : base(inner)
    {
        if (inner == null)
        {
            throw new ArgumentNullException(nameof(inner), "[NullGuard] inner is null.");
        }

        if (logger == null)
        {
            throw new ArgumentNullException(nameof(logger), "[NullGuard] logger is null.");
        }

        _logger = logger;
    }

    protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        using var op = _logger.BeginOperation("Sending HTTP {HttpMethod} to {AbsoluteUrl}",
            request.Method,
            request.RequestUri);

        try
        {
            var response = base.Send(request, cancellationToken);

            // Complete is called for any response that arrives, whatever its status code, so only
            // thrown exceptions count as failures.
            op.Complete();

            return response;
        }
        catch (Exception ex)
        {
            // The exception is attached before the operation is abandoned, so the failure record
            // carries it; throw; then rethrows with the original stack trace.
            op.SetException(ex);
            op.Abandon();
            throw;
        }
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        using var op = _logger.BeginOperation("Sending HTTP {HttpMethod} to {AbsoluteUrl}",
            request.Method,
            request.RequestUri);

        try
        {
            // Awaiting inside the try keeps asynchronous failures, cancellation included, on the
            // abandon path.
            var response = await base.SendAsync(request, cancellationToken);

            op.Complete();

            return response;
        }
        catch (Exception ex)
        {
            op.SetException(ex);
            op.Abandon();
            throw;
        }
    }
}
