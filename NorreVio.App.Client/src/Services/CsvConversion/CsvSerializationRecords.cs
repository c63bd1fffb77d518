/*
 * Pairs a CSV header row with its data rows, each a string array, and deconstructs into both for
 * tuple-style use.
 */
namespace NorreVio.App.Client.Services.CsvConversion;

public class CsvSerializationRecords
{
    public CsvSerializationRecords(string[] header, string[][] data)
    {
        Header = header;
        Data = data;
    }

    public string[] Header { get; }

    public string[][] Data { get; }

    public void Deconstruct(out string[] header, out string[][] data)
    {
        header = Header;
        data = Data;
    }
}
