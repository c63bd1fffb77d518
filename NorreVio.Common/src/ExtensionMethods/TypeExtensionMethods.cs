/*
 * Reflection helpers: readable type names with generic arguments, and a lazy walk of a type with
 * all its interfaces and base types.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorreVio.Common.ExtensionMethods;
using NullGuard;
// ReSharper disable StrictPurityAttributeCheck

#nullable enable

// ReSharper disable once CheckNamespace
namespace NorreVio.Common.ExtensionMethods;

[NullGuard(ValidationFlags.Arguments | ValidationFlags.ReturnValues | ValidationFlags.NonPublic)]
// ReSharper disable once StyleCop.SA1649
public static class TypeExtensionMethods
{
    public static string FriendlyName(this Type type)
    {
        return type.GetTypeInfo().FriendlyName();
    }

    /// <summary>
    /// The backtick arity suffix is cut and the arguments are formatted recursively, so
    /// Dictionary`2 of String and Int32 gives "Dictionary&lt;String,Int32&gt;". Open generic
    /// definitions fail the check and keep the raw name, such as "List`1".
    /// </summary>
    public static string FriendlyName(this TypeInfo type)
    {
        if (type.IsGenericType && type.IsConstructedGenericType)
        {
            var name = type.GetGenericTypeDefinition().Name;
            var arityIndex = name.IndexOf("`", StringComparison.Ordinal);
            if (arityIndex >= 0)
            {
                name = name.Substring(0, arityIndex);
            }

            return name + "<" + type.GenericTypeArguments.Select(FriendlyName).StringJoin(",") + ">";
        }

        return type.Name;
    }

    /// <summary>
    /// The type comes first, then its distinct interfaces, then the base chain recursively. An
    /// interface implemented again at a base level is yielded again for that level.
    /// </summary>
    public static IEnumerable<Type> GetCompleteHierarchy(this Type type)
    {
        yield return type;

        // ReSharper disable once LoopCanBeConvertedToQuery
        foreach (var i in type.GetInterfaces()
                     .SelectMany(i => i.GetCompleteHierarchy())
                     .Distinct()
                     .ToArray())
        {
            yield return i;
        }

        foreach (var item in type.BaseType?.GetCompleteHierarchy() ?? Array.Empty<System.Type>())
        {
            yield return item;
        }
    }
}
