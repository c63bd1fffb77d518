/*
 * Reads the attributes of type T declared on the field behind an enum value, leaving out inherited
 * ones.
 */
using JetBrains.Annotations;

namespace NorreVio.Common.ExtensionMethods;

[PublicAPI]
public static class EnumExtensionMethods
{
    public static IEnumerable<T> GetAttributesOfType<T>(this Enum enumVal) where T : Attribute
    {
        if (enumVal == null)
        {
            throw new ArgumentNullException(nameof(enumVal), "[NullGuard] enumVal is null.");
        }

        // The member is looked up by the value's name, so a value that names no single member,
        // such as an undefined number, finds no member and [0] throws.
        return enumVal.GetType()
            .GetMember(enumVal.ToString())[0]
            .GetCustomAttributes(typeof(T), false)
            .Cast<T>()
            .ToArray() ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IEnumerable`1<T> NorreVio.Common.ExtensionMethods.EnumExtensionMethods::GetAttributesOfType(System.Enum)' is null.");
    }
}
