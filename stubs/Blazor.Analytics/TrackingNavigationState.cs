// Stand-in for the Blazor.Analytics package, which no registry here serves: only the members
// NorreVio's client calls. The client only registers this service; it calls no member of it.
namespace Blazor.Analytics.Abstractions;

public interface ITrackingNavigationState
{
}

public class TrackingNavigationState : ITrackingNavigationState
{
}
