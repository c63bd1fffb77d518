namespace NorreVio.App.Client.CascadingValueProviders;

/// <summary>
/// Copies the "personId" route value into the injected PersonIdProvider.
/// </summary>
public class PersonIdRouteValueTracker() : RouteValueTracker("personId")
{
    [Inject] protected PersonIdProvider PersonIdProvider { get; set; }

    protected override ValueProvider<Guid> ValueProvider => PersonIdProvider;
}
