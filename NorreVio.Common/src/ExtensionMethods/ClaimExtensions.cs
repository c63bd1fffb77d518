/*
 * Reads typed claim values from a claim set. Get filters claims by exact type and converts each
 * value to T. GetRequired builds on Get and demands exactly one match, raising an
 * AuthenticationException tagged with the claim type otherwise.
 */
using System.Security.Authentication;
using System.Security.Claims;
using JetBrains.Annotations;

namespace NorreVio.Common.ExtensionMethods;

[PublicAPI]
public static class ClaimExtensions
{
    public static T GetRequired<T>(this IEnumerable<Claim> claims, string claimType)
    {
        if (claims == null)
        {
            throw new ArgumentNullException(nameof(claims), "[NullGuard] claims is null.");
        }

        if (claimType == null)
        {
            throw new ArgumentNullException(nameof(claimType), "[NullGuard] claimType is null.");
        }

        // ToArray materializes the matches once, so the count check and the returned element come
        // from the same evaluation.
        var matches = claims.Get<T>(claimType).ToArray();

        switch (matches.Length)
        {
            // Zero matches and several matches both fail, and the claim type is attached through
            // WithData so a handler can see which claim was involved.
            case 0:
                throw new AuthenticationException("No matching claim found.")
                    .WithData("ClaimType", claimType);
            case > 1:
                throw new AuthenticationException("Multiple matching claims found but only one was expected.")
                    .WithData("ClaimType", claimType);
        }

        return matches[0];
    }

    public static IEnumerable<T> Get<T>(this IEnumerable<Claim> claims, string claimType)
    {
        if (claims == null)
        {
            throw new ArgumentNullException(nameof(claims), "[NullGuard] claims is null.");
        }

        if (claimType == null)
        {
            throw new ArgumentNullException(nameof(claimType), "[NullGuard] claimType is null.");
        }

        // The type comparison is ordinal and case-sensitive. Each matching value goes through
        // ObjectExtensionMethods.Convert(...).To<T>(), and ToArray forces every conversion during
        // this call, so a conversion failure surfaces here rather than on later enumeration.
        return claims.Where(c => c.Type == claimType).Select(c => ObjectExtensionMethods.Convert(c.Value).To<T>()).ToArray() ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IEnumerable`1<T> NorreVio.Common.ExtensionMethods.ClaimExtensions::Get(System.Collections.Generic.IEnumerable`1<System.Security.Claims.Claim>,System.String)' is null.");
    }
}
