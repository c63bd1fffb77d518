// Stand-in for the Blazor.Analytics package, which no registry here serves: only the members
// NorreVio's client calls. Analytics is a third-party service: this strategy loads no script and
// sends nothing anywhere; it only keeps what it was configured with.
using Microsoft.JSInterop;

namespace Blazor.Analytics.GoogleAnalytics;

public class GoogleAnalyticsStrategy : IAnalytics
{
    private readonly IJSRuntime _jsRuntime;
    private string? _trackingId;
    private bool _debugMode;

    public GoogleAnalyticsStrategy(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public void Configure(string? trackingId, bool debugMode)
    {
        _trackingId = trackingId;
        _debugMode = debugMode;
    }

    public Task TrackNavigation(string uri) => Task.CompletedTask;
}
