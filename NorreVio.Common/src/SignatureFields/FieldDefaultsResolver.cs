/*
 * Merges organization field defaults into a copy of a member's field values. Only keys matching an
 * editable built-in field are touched. Disabled blanks the field, Enforce overwrites it, and
 * Default fills it only when the member value is missing or whitespace. Defaults apply in
 * sequence, so for a repeated key a later Enforce wins and a later Default sees the earlier
 * result. The caller's dictionary is never changed.
 */
using System.Diagnostics.CodeAnalysis;
using NullGuard;
using NorreVio.Api.Contracts.Organizations.FieldDefaults;

namespace NorreVio.Common.SignatureFields;

public static class FieldDefaultsResolver
{
	public static IDictionary<string, string> Resolve(
		[DisallowNull] IDictionary<string, string> memberFields,
		[DisallowNull] IEnumerable<FieldDefaultDto> fieldDefaults)
	{
		if (memberFields == null) throw new ArgumentNullException(nameof(memberFields));
		if (fieldDefaults == null) throw new ArgumentNullException(nameof(fieldDefaults));
		
		// Copying first keeps memberFields untouched and keeps keys that have no default.
		var resolved = new Dictionary<string, string>(memberFields);

		foreach (var fieldDefault in fieldDefaults)
		{
			if (!IsOverridable(fieldDefault.Key)) continue;
			// A blank value is ignored for Enforce and Default so it can never wipe a member value;
			// only Disabled clears a field.
			if (fieldDefault.Mode != FieldDefaultMode.Disabled && string.IsNullOrWhiteSpace(fieldDefault.Value)) continue;

			switch (fieldDefault.Mode)
			{
				case FieldDefaultMode.Disabled:
					resolved[fieldDefault.Key] = string.Empty;
					break;
				case FieldDefaultMode.Enforce:
					resolved[fieldDefault.Key] = fieldDefault.Value ?? string.Empty;
					break;
				case FieldDefaultMode.Default:
					// For example, a member Title of "  " with Default "Manager" becomes
					// "Manager", while a member value "Engineer" is kept.
					var hasMemberValue = resolved.TryGetValue(fieldDefault.Key, out var memberValue)
						&& !string.IsNullOrWhiteSpace(memberValue);
					if (!hasMemberValue)
						resolved[fieldDefault.Key] = fieldDefault.Value ?? string.Empty;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(fieldDefault.Mode), fieldDefault.Mode, null);
			}
		} 

		return resolved ?? throw new InvalidOperationException();	
	}

	public static bool IsOverridable([DisallowNull] string key)
	{
		if (key == null) throw new ArgumentNullException(nameof(key));
		
		// The name match is ordinal and case-sensitive. SingleOrDefault throws if two built-in
		// fields share a name.
		var field = FieldMetadata.BuiltInFields.SingleOrDefault(f => f.Name == key);

		return field != null && field.IsEditable;
	}
}
