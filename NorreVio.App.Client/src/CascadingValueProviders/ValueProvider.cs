/*
 * Base class for a single observable value with change notification. It also holds a
 * DisposeActions list, so subclasses can undo subscriptions on Dispose.
 */
namespace NorreVio.App.Client.CascadingValueProviders;

public abstract class ValueProvider<T> : IValueProvider, IDisposable
{
    public T Value
    {
        // The value is stored as object so that unset or null maps to default(T).
        get => _value is null ? default! : (T)_value;
        set
        {
            // Setting an equal value is a no-op and raises no event.
            if (Equals(value, _value))
                return;

            _value = value;
            RaiseValueChanged();
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }

    public event Action<T>? ValueChanged;

    /// <summary>
    /// Subclasses can call this to notify even when the setter skipped an equal value.
    /// </summary>
    protected void RaiseValueChanged()
    {
        var value = _value is null ? default! : (T)_value;
        ValueChanged?.Invoke(value);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
            return;

        DoNowThen.Dispose();
    }

    protected DisposeActions DoNowThen { get; } = new();

    private object? _value;
}
