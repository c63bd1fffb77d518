/*
 * Lets a handler apply a given event type asynchronously with cancellation.
 */
namespace NorreVio.App.Client.Infrastructure.Messaging;

public interface IObserveEvent<in TEvent> where TEvent : IEvent
{
    Task Apply(TEvent e, CancellationToken cancellationToken);
}
