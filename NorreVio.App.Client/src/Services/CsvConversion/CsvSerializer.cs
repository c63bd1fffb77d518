using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.App.Client.Services.CsvConversion;

public abstract class CsvSerializer
{
    readonly CsvConverterOptions _options;

    /// <summary>
    /// Reads the abstract Options during base construction, before the derived constructor body has
    /// run.
    /// </summary>
    protected CsvSerializer()
    {
        _options = Options;
    }

    protected abstract CsvConverterOptions Options { get; }

    public async Task<T[]> Deserialize<T>(
        string csv,
        CancellationToken cancellationToken)
    {
        // The first converter that accepts the type wins; First throws if none does.
        var converter = _options.Converters
            .Where(c => c.CanConvert(typeof(T)))
            .First();

        return await Task.Run(
            () =>
            {
                var records = CsvParser.FromCsv(csv).ToArray();

                // The first record is the header; empty input throws here.
                var header = records
                    .First()
                    .ToArray();

                var data = records
                    .Skip(1)
                    .Select(FromCsv)
                    .ToArray();

                var subject = new CsvSerializationRecords(
                    header,
                    data);

                return converter.Deserialize(typeof(T), subject)
                    .Cast<T>()
                    .ToArray();
            },
            cancellationToken).ConfigureAwait(false);
    }

    public async Task<string> Serialize<T>(
        T[] source,
        CancellationToken cancellationToken)
    {
        var converter = _options.Converters
            .Where(c => c.CanConvert(typeof(T)))
            .First();

        return await Task.Run(
            () =>
            {
                var (header, data) = converter.Serialize(
                    typeof(T),
                    source
                        .Cast<object>()
                        .ToArray());

                // Header line first, then one line per item, joined by the platform's line break.
                return Array.Empty<string>()
                    .Concat(new[] { ToCsv(header) })
                    .Concat(data.Select(ToCsv))
                    .StringJoin(Environment.NewLine);
            },
            cancellationToken).ConfigureAwait(false);
    }

    string[] FromCsv(IEnumerable<string> row)
    {
        return row
            .Select(value =>
            {
                if (string.IsNullOrEmpty(value))
                {
                    // Empty cells become EmptyStringsMapTo, which is null unless set.
                    return _options.EmptyStringsMapTo;
                }

                return value;
            })
            .ToArray();
    }

    static string ToCsv(IEnumerable<string> row)
    {
        var csvRow = row
            .Select(
                col => WriteColInDquotesAsRequired(col)
                    ? $"\"{col?.Replace("\"", "\"\"")}\""
                    : col);

        return string.Join(",", csvRow);
    }

    /// <remarks>
    /// Quotes are required whenever the value contains either of the below characters.
    /// These characters needs to be escaped, otherwise, it will be difficult to
    /// identify them as the actual data instead as special characters in CSV.
    ///
    /// (1) `,` (U+002C COMMA)
    ///
    ///    Separates fields, not allowed withing a field.
    ///
    /// (2) `"` (U+0022 QUOTATION MARK)
    ///
    ///    Needs to be escaped by double quotes itself.
    ///
    /// (3) `\r` (U+000D CARRIAGE RETURN)
    ///
    ///    Carriage return in a data may incur a problem if the data is exported in CRLF, because
    ///    `\r` would just indicate the carriage return but not the start of a new line and the
    ///    same principle applies to the `\n` too.
    ///
    /// (4) `\n` (U+000A LINE FEED)
    ///
    ///    Similar to (3) above.
    /// </remarks>
    internal static bool WriteColInDquotesAsRequired(string? col)
    {
        // A null cell is written as "" so it stays a distinct empty cell.
        return col == null
            ? true
            : col.Contains(",") || col.Contains("\"") || col.Contains("\r") || col.Contains("\n");
    }
}
