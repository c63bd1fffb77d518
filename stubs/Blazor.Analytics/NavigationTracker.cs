// Stand-in for the Blazor.Analytics package, which no registry here serves: only the members
// NorreVio's client calls. Renders nothing; hands each navigation to the registered IAnalytics.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace Blazor.Analytics.Components;

public class NavigationTracker : ComponentBase, IDisposable
{
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    [Inject] private IAnalytics Analytics { get; set; } = null!;

    protected override void OnInitialized() => NavigationManager.LocationChanged += OnLocationChanged;

    public void Dispose() => NavigationManager.LocationChanged -= OnLocationChanged;

    private void OnLocationChanged(object? sender, LocationChangedEventArgs e) => _ = Analytics.TrackNavigation(e.Location);
}
