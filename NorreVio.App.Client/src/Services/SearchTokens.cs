using System;
using System.Linq;

namespace NorreVio.App.Client.Services;

/// <summary>
/// Splits the search expression into tokens at whitespace and matches texts against them,
/// so that every token of a search expression has to appear in the text - in any order,
/// case insensitive.
/// </summary>
public static class SearchTokens
{
    public static string[] Tokenize(string searchExpression)
    {
        // A null separator splits at any whitespace; null or blank input gives no tokens.
        return (searchExpression ?? string.Empty).Split(default(char[]), StringSplitOptions.RemoveEmptyEntries);
    }

    public static bool Matches(string text, System.Collections.Generic.IReadOnlyCollection<string> tokens)
    {
        // With no tokens every text matches; a null text only matches then.
        return tokens.All(t => (text ?? string.Empty).Contains(t, StringComparison.OrdinalIgnoreCase));
    }
}
