/*
 * String helpers over a Json.NET serializer. ToJson and FromJson wrap a text writer and reader,
 * and Clone round-trips a value through both. ApplySettings copies a settings object onto an
 * existing serializer through a non-public Json.NET method.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace NorreVio.Common.Serialization;

public static class JsonSerializerExtensions
{
    public static string ToJson<T>(this JsonSerializer serializer, T value)
    {
        // Invariant culture keeps the writer's formatting independent of the current culture; the
        // serializer's own Formatting is carried onto the writer.
        var sw = new StringWriter(new StringBuilder(256), CultureInfo.InvariantCulture);
        using (var jsonWriter = new JsonTextWriter(sw) { Formatting = serializer.Formatting })
        {
            // Passing typeof(T) makes T the declared root type, which decides when
            // TypeNameHandling.Auto writes a type name.
            serializer.Serialize(jsonWriter, value, typeof(T));
            return sw.ToString();
        }
    }

    public static T FromJson<T>(this JsonSerializer serializer, string json)
    {
        using var jsonReader = new JsonTextReader(new StringReader(json));
        // A JSON null literal deserializes to null and is turned into an exception, so callers
        // never get null back.
        return (T)(serializer.Deserialize(jsonReader, typeof(T)) ??
                   throw new InvalidOperationException("Deserialization returned unexpected null response"));
    }

    /// <summary>
    /// Deep copy by round trip: only what the serializer writes survives into the copy.
    /// </summary>
    public static T Clone<T>(this JsonSerializer serializer, T original)
    {
        var json = serializer.ToJson(original);
        return serializer.FromJson<T>(json);
    }

    public static void ApplySettings(this JsonSerializer serializer, JsonSerializerSettings settings)
    {
        // The method is located by name; if it is absent, this throws rather than leaving the
        // settings unapplied.
        var methodInfo = typeof(JsonSerializer)
            .GetMethod("ApplySerializerSettings", BindingFlags.Static | BindingFlags.NonPublic);

        if (methodInfo == null)
            throw new InvalidOperationException(
                "Uh oh! The JsonSerializer settings implementation has changed and we don't know how to update settings any more.");

        object[] arguments = [serializer, settings];
        methodInfo.Invoke(null, arguments);
    }
}
