// Stand-in for the Blazor.Analytics package, which no registry here serves: only the members
// NorreVio's client calls. Analytics is a third-party service, so nothing here leaves the page.
namespace Blazor.Analytics;

public interface IAnalytics
{
    Task TrackNavigation(string uri);
}
