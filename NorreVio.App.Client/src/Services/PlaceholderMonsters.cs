using System;
using System.Collections.Generic;

namespace NorreVio.App.Client.Services;

/// <summary>
/// The "silly little monsters" used as placeholder logo pictures.
/// </summary>
public static class PlaceholderMonsters
{
    /// <summary>
    /// The file names of the "silly little monsters", which lie next to the static assets
    /// (<c>wwwroot/assets/images/monsters</c>).
    /// </summary>
    public static IReadOnlyList<string> FileNames => _fileNames;

    public static string RandomUrl(string appBaseUrl, Random random)
    {
        // Next's upper bound is exclusive, so every index is within the array.
        var fileName = _fileNames[random.Next(_fileNames.Length)];

        return $"{appBaseUrl.TrimEnd('/')}/assets/images/monsters/{fileName}";
    }

    static readonly string[] _fileNames =
    [
        "allen.svg",
        "bruce.svg",
        "eva.svg",
        "harry.svg",
        "isla.svg",
        "meg.svg",
        "murray.svg",
        "nigel.svg",
        "olga.svg",
        "phillip.svg",
        "steevie.svg"
    ];

    /// <summary>
    /// Returns a copy of the <paramref name="fields"/> where the <c>LogoUrl</c> field is set
    /// to the <paramref name="placeholderUrl"/>, but only if the field does not already contain
    /// a <c>LogoUrl</c> (not empty or whitespace) and the use of the placeholder is wanted.
    /// </summary>
    public static IDictionary<string, string> WithPlaceholderPicture(
        IDictionary<string, string> fields,
        string placeholderUrl,
        bool usePlaceholder = true)
    {
        if (!usePlaceholder)
        {
            // Returns the caller's dictionary itself, not a copy, in this and the next early
            // return.
            return fields;
        }

        if (fields.TryGetValue("LogoUrl", out var logoUrl) && !string.IsNullOrWhiteSpace(logoUrl))
        {
            return fields;
        }

        // Copies so the caller's dictionary is never changed when the placeholder is added.
        var withPlaceholder = new Dictionary<string, string>(fields);

        withPlaceholder["LogoUrl"] = placeholderUrl;

        return withPlaceholder;
    }
}
