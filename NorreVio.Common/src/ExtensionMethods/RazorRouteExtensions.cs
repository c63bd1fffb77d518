/*
 * Reads a route's URL template by reflection from a public static field named "Template" on its
 * type. The instance overload passes its runtime type to the Type overload, which checks the type,
 * finds the field and casts its value to string.
 */
using System.Reflection;
using NorreVio.Common.Routes;
namespace NorreVio.Common.ExtensionMethods;

public static class RazorRouteExtensions
{
	/// <summary>
	/// Gets the URL template on the input razor route.
	/// </summary>
	public static string RazorRouteTemplate(this RazorRoute razorRoute)
	{
		NullEliminationExtensions.AssertNotNull(razorRoute, nameof(razorRoute));
		return RazorRouteTemplate(razorRoute.GetType()) ?? 
			throw new InvalidOperationException("LINQ.Select returned null? That shouldn't");
	}

	/// <summary>
	/// Gets the URL template on the razor route type.
	/// </summary>
	public static string RazorRouteTemplate(this Type routeType)
	{
		const string templateFieldName = "Template";
		
		NullEliminationExtensions.AssertNotNull(routeType, nameof(routeType));
		
		if (!typeof(RazorRoute).IsAssignableFrom(routeType)) 
			throw new ArgumentException($"Type is not a RazorRoute type.", nameof(routeType));
		
		// Only a public static field matches, so a property or instance field named Template is
		// not found and the next check throws.
		var templateField = routeType.GetField(templateFieldName, BindingFlags.Public|BindingFlags.Static);
		NullEliminationExtensions.AssertNotNull(templateField, 
			$"Razor route {routeType.Name} does not have a {templateFieldName} field.");

		var value = templateField.GetValue(null);
		NullEliminationExtensions.AssertNotNull(value, $"Razor route {routeType.Name} has a null {templateFieldName} value.");
		// A non-string value throws InvalidCastException here.
		return (string) value ?? 
			throw new InvalidOperationException("Unboxing an object value threw a null? That shouldn't happen.");
	}
}
