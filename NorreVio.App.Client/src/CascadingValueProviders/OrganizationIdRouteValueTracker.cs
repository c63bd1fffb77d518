/*
 * Copies the "organizationId" route value into the injected OrganizationIdProvider.
 */
namespace NorreVio.App.Client.CascadingValueProviders;

public class OrganizationIdRouteValueTracker() : RouteValueTracker("organizationId")
{
    [Inject] protected OrganizationIdProvider OrganizationIdProvider { get; set; }

    protected override ValueProvider<Guid> ValueProvider => OrganizationIdProvider;
}
