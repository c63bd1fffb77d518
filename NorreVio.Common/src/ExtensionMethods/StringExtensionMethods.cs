namespace NorreVio.Common.ExtensionMethods;

public static class StringExtensionMethods
{
	/// <summary>
	/// Returns "a" or "an" based on the input string.
	/// </summary>
	/// <example>
	/// Input "hello" will result in "a", while input "apple" will result in "an".
	/// </example>
	public static string IndefiniteArticleFor(this string s)
	{
		NullEliminationExtensions.AssertNotNull(s, nameof(s));
		
		char[] vowels = ['A', 'E', 'I', 'O', 'U'];
		// Checked after the null assert, so null throws but empty or whitespace input yields an
		// empty string.
		if (string.IsNullOrWhiteSpace(s)) return string.Empty;
		// Looks only at the first character, so "hour" gives "a" and "unicorn" gives "an".
		var firstLetter = s.ToUpperInvariant().First();
		return !vowels.Contains(firstLetter) ? "a" : "an";
	}

	/// <summary>
	/// Joins a bunch of strings using the input separator.
	/// </summary>
	public static string StringJoin(this IEnumerable<string> strings, string separator)
	{
		NullEliminationExtensions.AssertNotNull(strings, nameof(strings));
		NullEliminationExtensions.AssertNotNull(separator, nameof(separator));
		return string.Join(separator, strings) ?? 
			throw new InvalidOperationException("string.Join shouldn't have returned a null.");
	}
}
