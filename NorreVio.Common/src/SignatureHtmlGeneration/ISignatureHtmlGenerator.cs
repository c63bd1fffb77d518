/*
 * Fills template HTML from a name-to-value map and lists the template's variable names.
 */
namespace NorreVio.Common.SignatureHtmlGeneration;

public interface ISignatureHtmlGenerator
{
    string Generate(
        string templateHtml,
        IDictionary<string, string> fields);

    string[] ExtractVariableNames(
        string templateHtml);
}
