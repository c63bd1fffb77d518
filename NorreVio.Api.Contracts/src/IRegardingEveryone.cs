namespace NorreVio.Api.Contracts;

/// <summary>
/// Marks a message that concerns every person rather than one person or organisation.
/// </summary>
public interface IRegardingEveryone
{
}
