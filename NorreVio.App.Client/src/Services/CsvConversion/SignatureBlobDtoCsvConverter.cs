/*
 * Converts SignatureBlobDto dictionaries to and from CSV records; the columns come from the keys
 * found across all the DTOs, not from properties.
 */
using NorreVio.Api.Contracts.Organizations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorreVio.App.Client.Services.CsvConversion;

public class SignatureBlobDtoCsvConverter : ICsvConverter
{
    public bool CanConvert(Type type) =>
        typeof(SignatureBlobDto).IsAssignableFrom(type);

    public CsvSerializationRecords Serialize(Type type, IEnumerable<object> items)
    {
        var dtos = items.Cast<SignatureBlobDto>().ToArray();
        // Union of keys in first-seen order; for example, DTOs with keys {a,b} and {b,c} give
        // headers a,b,c, and the first DTO's c cell becomes an empty string.
        var headers = dtos.SelectMany(item => item.Keys).Distinct().ToArray();
        var data = dtos.Select(dto => headers.Select(key => GetValueOrDefault(dto, key, string.Empty)).ToArray()).ToArray();
        return new(headers, data);
    }

    public IEnumerable<object> Deserialize(Type type, CsvSerializationRecords records)
    {
        return records.Data.Select(row =>
        {
            // Each row builds a new DTO through its parameterless constructor, public or not, and
            // stores every header column under its name, with null for cells the row lacks.
            var dto = (SignatureBlobDto) Activator.CreateInstance(typeof(SignatureBlobDto), nonPublic: true)!;
            for (var i = 0; i < records.Header.Length; i++)
            {
                var columnName = records.Header[i];
                // A row with fewer cells than the header reads its missing cells as empty (null).
                var value = row.ElementAtOrDefault(i);
                dto[columnName] = value;
            }
            return dto;
        }).ToArray<object>();
    }

    private static TValue? GetValueOrDefault<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key, TValue? defaultValue = default)
    {
        return dictionary.TryGetValue(key, out var value)
            ? value
            : defaultValue;
    }
}
