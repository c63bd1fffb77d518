/*
 * Holds the current person id as a Guid that other code can read and subscribe to.
 */
namespace NorreVio.App.Client.CascadingValueProviders;

public class PersonIdProvider : ValueProvider<Guid>
{
}
