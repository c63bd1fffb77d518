/*
 * Builds lowercase hyphenated slugs from strings.
 */
using System.Text.RegularExpressions;

namespace NorreVio.Api.Contracts.Extensions;

public static class StringSlugExtensionMethods
{
    private static readonly Regex _slugRegex = new("[\\W_]+", RegexOptions.Compiled | RegexOptions.Singleline);

    public static string ToSlug(this string input)
    {
        // Each run of non-word characters or underscores becomes one hyphen, then the text is
        // lowercased and end hyphens trimmed: "Hello, World_2!" gives "hello-world-2".
        return input
            .Apply(s => _slugRegex.Replace(input, "-"))
            .Trim()
            .ToLowerInvariant()
            .Trim([
                '-'
            ]);
    }
}
