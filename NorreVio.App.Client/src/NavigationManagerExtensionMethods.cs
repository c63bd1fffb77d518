using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using NorreVio.Common.Routes;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.App.Client;

internal static class NavigationManagerExtensionMethods
{
    public static void NavigateTo(this NavigationManager navigationManager, Uri uri, bool forceLoad = false)
    {
        navigationManager.NavigateTo(uri.ToString(), forceLoad);
    }
    
    public static void NavigateTo(this NavigationManager navigationManager, RazorRoute route, bool forceLoad = false)
    {
        navigationManager.NavigateTo(route.RelativeUri, forceLoad);
    }

    /// <summary>
    /// Reads the first value of a query parameter and converts it to T. A missing, empty or
    /// whitespace-only value gives default(T), which for non-nullable value types is
    /// indistinguishable from an actual zero or false.
    /// </summary>
    public static T? TryGetQueryParameter<T>(this NavigationManager navigationManager, string key)
    {
        // Going through ToAbsoluteUri ensures Uri.Query can be read even when the current URI is
        // relative.
        var queryStrings = QueryHelpers.ParseQuery(navigationManager.ToAbsoluteUri(navigationManager.Uri).Query);
        if (queryStrings.TryGetValue(key, out var encoded))
        {
            var value = encoded.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(value))
                return default;

            return value.Convert().To<T>();
        }

        return default;
    }

    /// <summary>
    /// Resolves a URI, such as a redirect from the query string, against the app's base address and
    /// returns it only when it stays inside that base; null, or an address elsewhere (an absolute
    /// URL to another host fails the prefix check), gives null.
    /// </summary>
    public static Uri? WithinApp(this NavigationManager navigationManager, Uri? uri)
    {
        var baseUri = new Uri(navigationManager.BaseUri);
        return uri != null && Uri.TryCreate(baseUri, uri, out var absolute)
            && absolute.AbsoluteUri.StartsWith(baseUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase)
            ? absolute
            : null;
    }
}
