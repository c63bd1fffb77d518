using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorreVio.App.Client.Services.CsvConversion;

// Used to serialize sections where no other converter was registered. Reflection
// base conversion of any nested complex objects / IEnumerables to CSV is generally
// unsupported and will result in a CSV with 'non-scalar' data
public class FallbackCsvConverter : ICsvConverter
{
    public bool CanConvert(Type type) => true;

    public CsvSerializationRecords Serialize(Type type, IEnumerable<object> items)
    {
        // DeclaredOnly leaves out inherited properties, so a derived type's CSV only has the
        // columns it declares itself.
        var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        // The header row is the property names in reflection order. A null value becomes an empty
        // cell, and any other value is written with ToString.
        return new CsvSerializationRecords(
            props.Select(p => p.Name).ToArray(),
            items.Select(item => props.Select(p => p.GetValue(item)?.ToString() ?? string.Empty).ToArray()).ToArray()
        );
    }

    public IEnumerable<object> Deserialize(Type type, CsvSerializationRecords records)
    {
        var keys = records.Header;
        return records.Data.Select(row => Construct(type, keys, row));
    }

    /// <summary>
    /// Builds one object from a row. A column with no matching writable property is skipped. A cell
    /// that Convert.ChangeType cannot turn into the property type leaves that property at its
    /// default, without any error.
    /// </summary>
    private static object Construct(Type type, string[] keys, string[] values)
    {
        // nonPublic allows types whose parameterless constructor is not public. The type must
        // still have a parameterless constructor.
        var instance = Activator.CreateInstance(type, nonPublic: true)!;
        for (var i = 0; i < keys.Length; i++)
        {
            var key = keys[i];
            // A row with fewer cells than the header reads its missing cells as empty (null).
            var value = values.ElementAtOrDefault(i);

            // IgnoreCase lets a header such as "name" still bind to a property named Name.
            var property = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property != null && property.CanWrite)
            {
                // Basic conversion for string/int/double
                try
                {
                    var converted = Convert.ChangeType(value, property.PropertyType);
                    property.SetValue(instance, converted);
                }
                catch
                {
                    // Ignore conversion failures
                }
            }
        }

        return instance;
    }
}
