using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NorreVio.Common.Serialization;

/// <summary>
/// Resolves the <c>$type</c> names in the JSON of the API and the message bus only to the project's
/// own types, and to arrays and generic collections of those or of plain values; any other name
/// is refused, so a message cannot choose what else gets built.
/// </summary>
public class NorreVioSerializationBinder : DefaultSerializationBinder
{
    public override Type BindToType(string? assemblyName, string typeName)
    {
        var type = base.BindToType(assemblyName, typeName);
        return IsAllowed(type)
            ? type
            : throw new JsonSerializationException($"Type '{typeName}, {assemblyName}' is not allowed in a message.");
    }

    private static bool IsAllowed(Type type)
    {
        if (type.IsArray) return IsAllowed(type.GetElementType()!);
        if (type.Assembly.GetName().Name!.StartsWith("NorreVio.", StringComparison.Ordinal))
            return !type.IsGenericType || type.GetGenericArguments().All(IsAllowed);
        if (type.IsGenericType)
            return (type.GetGenericTypeDefinition() == typeof(Nullable<>) || type.Namespace == "System.Collections.Generic")
                   && type.Assembly == typeof(object).Assembly
                   && type.GetGenericArguments().All(IsAllowed);
        return type.IsPrimitive || type.IsEnum || type == typeof(object) || type == typeof(string) || type == typeof(decimal)
               || type == typeof(Guid) || type == typeof(Uri);
    }
}
