/*
 * Converts items of a type to CSV records and back, after CanConvert confirms support.
 */
namespace NorreVio.App.Client.Services.CsvConversion;

public interface ICsvConverter
{
    bool CanConvert(Type type);
    CsvSerializationRecords Serialize(Type type, IEnumerable<object> items);
    IEnumerable<object> Deserialize(Type type, CsvSerializationRecords records);
}
