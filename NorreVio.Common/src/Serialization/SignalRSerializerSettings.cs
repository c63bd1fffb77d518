/*
 * Json.NET settings that write type names where the declared and runtime types differ and bind
 * them through NorreVioSerializationBinder. They also add NodaTime converters that use the TZDB
 * zone provider.
 */
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Serialization.JsonNet;

namespace NorreVio.Common.Serialization;

public class SignalRSerializerSettings : JsonSerializerSettings
{
    public SignalRSerializerSettings()
    {
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
        TypeNameHandling = TypeNameHandling.Auto;
        SerializationBinder = new NorreVioSerializationBinder();
        this.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);
    }
}
