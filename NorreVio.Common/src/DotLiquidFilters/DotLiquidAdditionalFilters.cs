/*
 * Extra DotLiquid filters: one reduces a URL to its host, the other substitutes a fallback for a
 * blank value.
 */
using System.Web;
using DotLiquid;
using NullGuard;

#nullable enable

namespace NorreVio.Common.DotLiquidFilters;

[NullGuard(ValidationFlags.Arguments | ValidationFlags.NonPublic)]
public static class DotLiquidAdditionalFilters
{
    public static string? HumanizeUrl(Context context, string? input)
    {
        // Only absolute URIs parse here, so relative paths, plain text and null come back
        // unchanged.
        if (!Uri.TryCreate(input, UriKind.Absolute, out var uri))
        {
            return input;
        }

        return uri.Host ?? "";
    }

    public static string? NullCoalesce(Context context, string? input, string? fallback)
    {
        // Whitespace-only input counts as blank, so it is replaced by the fallback.
        if (!string.IsNullOrWhiteSpace(input))
        {
            return input;
        }

        return fallback;
    }
}
