namespace NorreVio.Api.Contracts;

/// <summary>
/// A message the API publishes over the message bus after a change.
/// </summary>
public interface IEvent
{
}
