namespace NorreVio.App.Client.CascadingValueProviders;

/// <summary>
/// Holds the organization id from the current route; Guid.Empty when absent.
/// </summary>
public class OrganizationIdProvider : ValueProvider<Guid>
{
}
