namespace NorreVio.Api.Contracts;

/// <summary>
/// The answer to a command or request.
/// </summary>
public interface IResponse
{
}
