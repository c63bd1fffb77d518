namespace NorreVio.Api.Contracts;

/// <summary>
/// Argument checks the contracts' constructors call by hand.
/// </summary>
public static class NullGuard
{
    public static void NotNull(object? value, string name)
    {
        if (value is null)
            throw new ArgumentNullException(name);
    }
}
