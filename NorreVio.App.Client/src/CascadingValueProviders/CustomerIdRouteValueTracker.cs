namespace NorreVio.App.Client.CascadingValueProviders;

/// <summary>
/// Copies the "customerId" route value into the injected CustomerIdProvider.
/// </summary>
public class CustomerIdRouteValueTracker() : RouteValueTracker("customerId")
{
    [Inject] protected CustomerIdProvider CustomerIdProvider { get; set; }

    protected override ValueProvider<Guid> ValueProvider => CustomerIdProvider;
}
