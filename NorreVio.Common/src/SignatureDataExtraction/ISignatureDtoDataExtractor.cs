/*
 * Contract for turning signature and organization DTOs into string dictionaries of field names and
 * values, including placeholder values.
 */
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;

// ReSharper disable once CheckNamespace
namespace NorreVio.Common.SignatureDataExtraction;

public interface ISignatureDtoDataExtractor
{
    IDictionary<string, string> PlaceholderFields();

    IDictionary<string, string> PlaceholderFieldsForOrganization(
        OrganizationReadDto organizationDto);

    IDictionary<string, string> ExtractFieldsFromSignature(SignatureUpdateDto signatureDto);

    IDictionary<string, string> ExtractFieldsFromOrganization(
        OrganizationReadDto organizationDto);

    /// <summary>
    /// This returns nothing, so derived entries are written into the passed dictionary.
    /// </summary>
    void AddDerivedFields(IDictionary<string, string> fields);
}
