namespace NorreVio.Api.Contracts;

/// <summary>
/// A message that reads from the API and is answered with <typeparamref name="TResponse"/>.
/// </summary>
public interface IRequest<TRequest, TResponse> : INorreVioRequest
    where TRequest : IRequest<TRequest, TResponse>
    where TResponse : IResponse
{
}
