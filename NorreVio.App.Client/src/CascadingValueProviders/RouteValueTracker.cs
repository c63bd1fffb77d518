/*
 * Base Blazor component that copies one named route value into a Guid ValueProvider. It does this
 * on every parameter set and on every navigation. Subclasses pass the route key to the primary
 * constructor and return the provider to write to.
 */
namespace NorreVio.App.Client.CascadingValueProviders;

public abstract class RouteValueTracker(string key) : SafeComponentBase
{
    [Inject] protected NavigationManager NavigationManager { get; set; } = default!;

    protected abstract ValueProvider<Guid> ValueProvider { get; }

    [CascadingParameter]
    [Optional]
    public RouteData RouteData { get; set; } = default!;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The LocationChanged handler is detached when DoNowThen is disposed.
        DoNowThen.UndoOnDispose(
            () => NavigationManager.LocationChanged += OnLocationChanged,
            () => NavigationManager.LocationChanged -= OnLocationChanged);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        RefreshValue();
    }

    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        RefreshValue();
    }

    private void RefreshValue()
    {
        RouteData.RouteValues.TryGetValue(key, out var value);
        // A missing key, or a value that is not a boxed Guid, yields Guid.Empty.
        var guid = value as Guid? ?? Guid.Empty;
        // The provider raises ValueChanged only when this Guid differs from the one it holds.
        ValueProvider.Value = guid;
    }
}
