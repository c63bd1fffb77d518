/*
 * Tests how SignatureDtoDataExtractor adds QR-code URL fields to a signature's fields. The plain
 * URL carries a URL-encoded vCard under the API endpoint, and the with-image URL adds a logo route
 * only for a valid LogoUrl.
 */
using System.Web;
using NorreVio.Common.Configuration;
using NorreVio.Common.SignatureDataExtraction;
using NorreVio.Common.SignatureFields;
using Xunit;

namespace NorreVio.Tests;

public class SignatureDtoDataExtractorTests
{
	private const string _qrPrefix = "https://api.example.com/api/qr-codes/";

	/// <summary>
	/// Builds a fixed set of contact fields, plus LogoUrl when one is given, and runs
	/// AddDerivedFields on it. That method fills the derived fields into the same dictionary, which
	/// is then returned.
	/// </summary>
	private static Dictionary<string, string> Derive(string? logoUrl)
	{
		var fields = new Dictionary<string, string>
		{
			["GivenName"] = "Susan",
			["FamilyName"] = "Chandler",
			["EmailAddress"] = "susan@example.com",
			["PhoneNumber"] = "+61 7 3000 1234"
		};
		if (logoUrl != null) fields["LogoUrl"] = logoUrl;

		new SignatureDtoDataExtractor(new ApiEndpointConfiguration { Endpoint = new Uri("https://api.example.com/") })
			.AddDerivedFields(fields);
		return fields;
	}

	[Fact]
	public void AddDerivedFields_QrCodeUrlHoldsVCardOfFields()
	{
		var qrCodeUrl = Derive(null)[FieldMetadata.QrCodeUrlFieldName];

		Assert.StartsWith(_qrPrefix, qrCodeUrl);
		Assert.EndsWith("/v1", qrCodeUrl);
		// Cuts off the API prefix and the trailing "/v1", leaving the encoded vCard, then decodes
		// it.
		var vCard = HttpUtility.UrlDecode(qrCodeUrl[_qrPrefix.Length..^"/v1".Length]);
		Assert.StartsWith("BEGIN:VCARD", vCard);
		// The N property lists the family name before the given name, with empty slots after them.
		Assert.Contains("N:Chandler;Susan;;;", vCard);
		Assert.Contains(":susan@example.com", vCard);
	}

	[Fact]
	public void AddDerivedFields_VCardHoldsPhoneNumberAsWritten()
	{
		var qrCodeUrl = Derive(null)[FieldMetadata.QrCodeUrlFieldName];

		var vCard = HttpUtility.UrlDecode(qrCodeUrl[_qrPrefix.Length..^"/v1".Length]);
		// The phone number keeps its spaces and plus sign as given and ends with a CRLF line
		// break.
		Assert.Contains(":+61 7 3000 1234\r\n", vCard);
	}

	/// <summary>
	/// A valid absolute URL gets "/image/{encoded logo}/v1". Text that is not a URL, or no logo at
	/// all, leaves the with-image field the same as the plain QR URL.
	/// </summary>
	[Theory]
	[InlineData("https://img.example.com/logo.png", true)]
	[InlineData("not a url", false)]
	[InlineData(null, false)]
	public void AddDerivedFields_WithImageUrlUsesOnlyAValidLogo(string? logoUrl, bool expectImageRoute)
	{
		var fields = Derive(logoUrl);
		var withImage = fields[FieldMetadata.QrCodeWithImageUrlFieldName];

		if (expectImageRoute)
		{
			Assert.NotEqual(fields[FieldMetadata.QrCodeUrlFieldName], withImage);
			Assert.EndsWith("/image/" + HttpUtility.UrlEncode(logoUrl) + "/v1", withImage);
		}
		else
		{
			Assert.Equal(fields[FieldMetadata.QrCodeUrlFieldName], withImage);
		}
	}
}
