/*
 * Returns the route value under key as a Guid, or Guid.Empty when routeData is null, the key is
 * missing, or the stored value isn't a boxed Guid (a string, for instance).
 */
using System;

namespace NorreVio.App.Client
{
    static class RouteDataExtensionMethods
    {
        public static Guid TryGet(this Microsoft.AspNetCore.Components.RouteData routeData, string key)
        {
            Guid result = Guid.Empty;
            object? value = null;
            if (routeData?.RouteValues.TryGetValue(key, out value) == true)
                result = (value as Guid?) ?? Guid.Empty;
            return result;
        }
    }
}
