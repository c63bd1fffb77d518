/*
 * Json.NET serializer base that applies subclass-supplied Settings during construction, before
 * subclass constructor bodies run.
 */
using Newtonsoft.Json;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.Common.Serialization;

public abstract class ConfiguredJsonSerializer : JsonSerializer
{
    protected abstract JsonSerializerSettings Settings { get; }

    protected ConfiguredJsonSerializer()
    {
        this.ApplySettings(Settings);
    }
}
