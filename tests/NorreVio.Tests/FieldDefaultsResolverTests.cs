/*
 * Checks FieldDefaultsResolver.Resolve for one field with one organisation default, case by case.
 * Default fills a missing or blank member value, and Enforce replaces it with a non-blank default.
 * Disabled yields an empty string. The email address keeps the member's value even under Enforce.
 */
using NorreVio.Api.Contracts.Organizations.FieldDefaults;
using NorreVio.Common.SignatureFields;
using Xunit;

namespace NorreVio.Tests;

public class FieldDefaultsResolverTests
{
	[Theory]
	[InlineData("GivenName", "Susan", "Org", FieldDefaultMode.Default, "Susan")]   // member value wins
	[InlineData("GivenName", " ", "Org", FieldDefaultMode.Default, "Org")]        // whitespace counts as missing
	[InlineData("GivenName", null, "Org", FieldDefaultMode.Default, "Org")]       // absent member value
	[InlineData("GivenName", "Susan", "Org", FieldDefaultMode.Enforce, "Org")]
	[InlineData("GivenName", "Susan", " ", FieldDefaultMode.Enforce, "Susan")]    // blank default ignored
	[InlineData("GivenName", "Susan", null, FieldDefaultMode.Disabled, "")]       // only Disabled clears
	[InlineData("EmailAddress", "s@example.com", "o@example.com", FieldDefaultMode.Enforce, "s@example.com")] // not editable
	public void Resolve_AppliesModeRules(string key, string? memberValue, string? defaultValue, FieldDefaultMode mode, string expected)
	{
		var memberFields = new Dictionary<string, string>();
		// A null case leaves the key out instead of storing null.
		if (memberValue != null) memberFields[key] = memberValue;

		var resolved = FieldDefaultsResolver.Resolve(memberFields, [new FieldDefaultDto(key, defaultValue, mode)]);

		// The key is expected in the result even when the member had none.
		Assert.Equal(expected, resolved[key]);
	}
}
