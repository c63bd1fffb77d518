using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.App.Client.Infrastructure.Forms;

// A little bit of reflection hackery to wrap an API object so it can be edited in our UI without
// altering the original API contract.

public abstract class WrappedEditModel
{
    /// <summary>
    /// Reads and writes go straight to this object, so edits change the wrapped API object itself.
    /// </summary>
    private readonly object _wrappedObject;

    protected WrappedEditModel(object wrappedObject)
    {
        _wrappedObject = wrappedObject;
    }

    protected T? Get<T>([CallerMemberName] string propertyName = "")
    {
        // The property is looked up by name at run time; a wrong name fails AssertNotNull instead
        // of failing at compile time.
        return (T?)_wrappedObject.GetType().GetProperty(propertyName).AssertNotNull().GetValue(_wrappedObject);
    }

    protected void Set<T>(T? value, [CallerMemberName] string propertyName = "")
    {
        _wrappedObject.GetType().GetProperty(propertyName).AssertNotNull().SetValue(_wrappedObject, value);
    }
}
