/*
 * Settings for CSV serialization: the value that empty cells turn into on read, and an editable
 * converter list that starts with a fallback converter.
 */
using System.Collections.Generic;

namespace NorreVio.App.Client.Services.CsvConversion;

public class CsvConverterOptions
{
    public string EmptyStringsMapTo { get; set; }

    public IList<ICsvConverter> Converters { get; } = new List<ICsvConverter>
    {
        new FallbackCsvConverter()
    };
}
