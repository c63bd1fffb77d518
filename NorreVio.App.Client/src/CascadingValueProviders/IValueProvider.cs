namespace NorreVio.App.Client.CascadingValueProviders;

/// <summary>
/// Marks a holder of a cascading value; ValueProvidersModule registers each one as a singleton of
/// its own type.
/// </summary>
public interface IValueProvider
{
}
