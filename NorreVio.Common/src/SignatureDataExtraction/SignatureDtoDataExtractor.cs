/*
 * Builds name-to-value maps of signature fields from three sources: sample placeholders, a
 * signature update, or an organization. Each map is finished by AddDerivedFields, which packs the
 * person's details into a vCard and writes two QR code URLs on the configured API endpoint. One of
 * those URLs also carries the logo when LogoUrl is an absolute URI. The string keys read and
 * written here must match the Name values in FieldMetadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Common.Configuration;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.Routes.Api.Signature;
using NorreVio.Common.SignatureFields;
using vCardLib.Models;

namespace NorreVio.Common.SignatureDataExtraction;

public class SignatureDtoDataExtractor : ISignatureDtoDataExtractor
{
    /// <summary>
    /// Supplies the endpoint that makes the QR code URLs absolute.
    /// </summary>
    private readonly ApiEndpointConfiguration _apiEndpointConfiguration;

    public SignatureDtoDataExtractor(ApiEndpointConfiguration apiEndpointConfiguration)
    {
        _apiEndpointConfiguration = apiEndpointConfiguration;
    }

    /// <summary>
    /// Every built-in field maps to its sample placeholder, so the QR codes encode the sample
    /// details.
    /// </summary>
    public IDictionary<string, string> PlaceholderFields()
    {
        var dict = FieldMetadata.BuiltInFields.ToDictionary(f => f.Name, f => f.Placeholder);

        AddDerivedFields(dict);

        return dict;
    }

    public IDictionary<string, string> ExtractFieldsFromSignature(SignatureUpdateDto signatureDto)
    {
        // The dictionary is a new copy, so adding derived fields leaves signatureDto.Fields
        // unchanged.
        var dict = signatureDto.Fields.ToDictionary(x => x.Key, x => x.Value);

        AddDerivedFields(dict);

        return dict;
    }

    public IDictionary<string, string> PlaceholderFieldsForOrganization(OrganizationReadDto organizationDto)
    {
        // We can't derive signature fields from an organisation entity, so
        // we'll start off by populating each field with its own name. Then
        // we can override the specific fields we want with the organisation's values
        var dict = FieldMetadata.BuiltInFields.ToDictionary(f => f.Name, f => f.Name);

        // An empty LogoUrl is not an absolute URI. Without an organization logo, the image QR code
        // therefore falls back to the plain one.
        dict["LogoUrl"] = string.Empty;

        // Override fields that we can with the organisation's actual values
        var extractedFields = ExtractFieldsFromOrganization(organizationDto);
        // These values include their own QR code fields, which AddDerivedFields below recomputes
        // from the merged map.
        foreach (var kvp in extractedFields)
        {
            dict[kvp.Key] = kvp.Value;
        }
        
        AddDerivedFields(dict);

        return dict;
    }

    public IDictionary<string, string> ExtractFieldsFromOrganization(OrganizationReadDto organizationDto)
    {
        var dict = new Dictionary<string, string>();

        // Organization is always set, while the other four are set only when the organization has
        // a value, so absent keys stay absent.
        dict["Organization"] = organizationDto.Name;
        if (organizationDto.EmailAddress != null)
            dict["EmailAddress"] = organizationDto.EmailAddress;

        if (organizationDto.PhoneNumber != null)
            dict["PhoneNumber"] = organizationDto.PhoneNumber;

        if (organizationDto.LogoUrl != null)
            dict["LogoUrl"] = organizationDto.LogoUrl.ToString();

        if (organizationDto.WebSiteUrl != null)
            dict["WebSiteUrl"] = organizationDto.WebSiteUrl.ToString();

        AddDerivedFields(dict);

        return dict;
    }
    
    /// <summary>
    /// Mutates fields in place and always overwrites both QR code entries, so it can be run again
    /// after values change.
    /// </summary>
    public void AddDerivedFields(IDictionary<string, string> fields)
    {
        // Create a vCard so that we can have a barcode to link to
        var vCard = new vCard
        {
            GivenName = fields.TryGet("GivenName"),
            FamilyName = fields.TryGet("FamilyName"),
            PhoneNumbers = new[] {fields.TryGet("PhoneNumber")}
                .WhereNotNull()
                .Select(x => new PhoneNumber { Number = x })
                .ToList(),
            EmailAddresses = new[] {fields.TryGet("EmailAddress")}
                .WhereNotNull()
                .Select(x => new EmailAddress { Email = x })
                .ToList(),
            Organization = fields.TryGet("Organization"),
            Prefix = fields.TryGet("Title"),
            Suffix = fields.TryGet("PostNominals"),
            Title = fields.TryGet("PositionTitle"),
            Pictures = new[] {fields.TryGet("LogoUrl")}
                .WhereNotNull()
                .Select(x => new Photo { PhotoURL = x })
                .ToList()
        };

        // The vCard text goes into the route, and the route is made absolute with the configured
        // endpoint.
        var qrCodeUrl = new QrCodeRoute(vCard.ToString()).AbsoluteUri(_apiEndpointConfiguration.Endpoint);
        fields[FieldMetadata.QrCodeUrlFieldName] = qrCodeUrl.ToString();

        var logo = fields.TryGet("LogoUrl");

        // A missing or relative logo, for example "logo.png", gives the image variant the same URL
        // as the plain QR code.
        if (logo == null || !Uri.TryCreate(logo, UriKind.Absolute, out var logoUri))
        {
            fields[FieldMetadata.QrCodeWithImageUrlFieldName] = qrCodeUrl.ToString();
            return;
        }

        // Only an absolute logo URI reaches this route.
        var qrCodeWithImageUrl = new QrCodeWithImageRoute(vCard.ToString(), logoUri)
            .AbsoluteUri(_apiEndpointConfiguration.Endpoint);
        fields[FieldMetadata.QrCodeWithImageUrlFieldName] = qrCodeWithImageUrl.ToString();
    }
}
