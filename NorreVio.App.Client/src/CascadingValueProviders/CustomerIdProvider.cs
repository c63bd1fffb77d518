/*
 * Holds the current customer id as a Guid that other code can read and subscribe to.
 */
namespace NorreVio.App.Client.CascadingValueProviders;

public class CustomerIdProvider : ValueProvider<Guid>
{
}
