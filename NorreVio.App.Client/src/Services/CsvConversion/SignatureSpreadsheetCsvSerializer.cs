/*
 * Uses a new options object on every read, with the SignatureBlobDto converter inserted at index
 * 0, ahead of any converters already listed.
 */
namespace NorreVio.App.Client.Services.CsvConversion;

public class SignatureSpreadsheetCsvSerializer : CsvSerializer
{
    protected override CsvConverterOptions Options
    {
        get
        {
            var options = new CsvConverterOptions();
            options.Converters.Insert(0, new SignatureBlobDtoCsvConverter());
            return options;
        }
    }
}
