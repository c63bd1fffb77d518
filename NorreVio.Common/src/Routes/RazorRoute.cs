/*
 * Base for client page routes that turns a subclass's public properties into a relative URL.
 * RelativeUri starts from the template given by RazorRouteTemplate and substitutes path
 * placeholders with URL-encoded property values. It then appends the properties marked
 * QueryStringParameter as a query string.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.Common.Routes;

public abstract class RazorRoute
{
    public Uri RelativeUri
    {
        get
        {
            var url = this.RazorRouteTemplate();
            // Only properties declared on RazorRoute subclasses are used, which keeps RelativeUri
            // itself out; properties a subclass inherits from another subclass are still included.
            var routeProperties = GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.DeclaringType?.IsAssignableTo(typeof(RazorRoute)) ?? false)
                .Where(p => p.DeclaringType != typeof(RazorRoute))
                .ToArray();

            foreach (var routeProperty in routeProperties.Where(p => p.GetCustomAttributes<QueryStringParameterAttribute>().None()).ToArray())
            {
                var value = routeProperty.GetValue(this);
                // A null property leaves its placeholder untouched in the URL.
                if (value == null) continue;
                var urlEncoded = HttpUtility.UrlEncode(value.ToString().AssertNotNull());
                url = url.Replace("{" + routeProperty.Name + "}",
                    urlEncoded,
                    StringComparison.OrdinalIgnoreCase);
                // Both the bare and the :guid forms match case-insensitively, so CustomerId fills
                // {customerId:guid}. A Guid's hyphenated text passes through UrlEncode unchanged.
                url = url.Replace("{" + routeProperty.Name + ":guid}",
                    urlEncoded,
                    StringComparison.OrdinalIgnoreCase);
            }

            // Keys are the property names as written, for example RedirectUrl. Null values are
            // dropped, so an unset optional property adds nothing.
            var queryStringProperties = routeProperties
                .Where(p => p.GetCustomAttributes<QueryStringParameterAttribute>().Any())
                .ToArray()
                .Select(p => new
                {
                    Key = p.Name,
                    Value = p.GetValue(this)?.ToString()
                })
                .Where(tuple => tuple.Value != null)
                .ToArray();

            if (queryStringProperties.Any())
            {
                var queryString =
                    queryStringProperties
                        .Select(tuple => $"{tuple.Key}={HttpUtility.UrlEncode(tuple.Value)}")
                        .StringJoin("&");

                url += $"?{queryString}";
            }

            // The result carries no scheme or host.
            return new Uri(url, UriKind.Relative);
        }
    }
}
