/*
 * Adds a key/value pair to an exception's Data and returns the same exception as its own type, so
 * it can be built and thrown in one expression.
 */
using JetBrains.Annotations;

namespace NorreVio.Common.ExtensionMethods;

[PublicAPI]
public static class ExceptionExtensions
{
    public static TException WithData<TException>(this TException exception, string key, object value)
        where TException : Exception
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key), "[NullGuard] key is null.");
        }

        if (value == null)
        {
            throw new ArgumentNullException(nameof(value), "[NullGuard] value is null.");
        }

        // An existing entry with the same key is overwritten.
        exception.Data[key] = value;
        return exception;
    }
}
