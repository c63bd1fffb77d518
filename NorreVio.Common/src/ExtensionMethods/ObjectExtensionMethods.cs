using System.ComponentModel;
using System.Dynamic;
namespace NorreVio.Common.ExtensionMethods;

// ReSharper disable once InconsistentNaming
public static class ObjectExtensionMethods
{
	/// <summary>
	/// Create a best effort type converter for the input object.
	/// </summary>
	public static BestEffortTypeConverter Convert(this object o) 
		=> new (
			NullEliminationExtensions.AssertNotNull(o, $"Cannot call {nameof(ObjectExtensionMethods.Convert)} on a null object."));
	
	/// <summary>
	/// Creates an expando object from the input object.
	/// </summary>
	public static ExpandoObject ToExpandoObject(this object obj)
	{
		NullEliminationExtensions.AssertNotNull(obj, nameof(obj));
		// Typed as the dictionary interface so properties can be added by name; the object is
		// still the same ExpandoObject.
		IDictionary<string, object?> expando = new ExpandoObject();
		
		// Only properties TypeDescriptor reports for the runtime type are copied, taking each
		// value once at call time.
		foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(obj.GetType()))
		{
			expando.Add(prop.Name, prop.GetValue(obj));
		}

		return (ExpandoObject)expando ?? 
			throw new InvalidOperationException("Should be an expando object now.");
	}
}
