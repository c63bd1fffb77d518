namespace NorreVio.Api.Contracts;

/// <summary>
/// A message that changes state on the API and is answered with <typeparamref name="TResponse"/>.
/// </summary>
public interface ICommand<TCommand, TResponse> : INorreVioRequest
    where TCommand : ICommand<TCommand, TResponse>
    where TResponse : IResponse
{
}
