/*
 * Supplies the client's JSON settings: type names are written only where needed under
 * TypeNameHandling.Auto and resolved through NorreVioSerializationBinder. Non-public parameterless
 * constructors are allowed, and NodaTime types use the TZDB zones. The settings object is built
 * anew on every read.
 */
#nullable enable
namespace NorreVio.Api.Client;

using Common.Serialization;
using Newtonsoft.Json;
using NodaTime.Serialization.JsonNet;

public class ApiClientSerializer : ConfiguredJsonSerializer
{
    protected override JsonSerializerSettings Settings
    {
        get
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new NorreVioSerializationBinder(),
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
            };
            settings.ConfigureForNodaTime(NodaTime.DateTimeZoneProviders.Tzdb);
            return settings;
        }
    }
}
