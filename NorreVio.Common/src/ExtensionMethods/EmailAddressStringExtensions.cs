/*
 * Extracts the lowercased domain part of an email address, after checking that it has exactly one
 * '@' with non-blank text on both sides.
 */
using JetBrains.Annotations;

namespace NorreVio.Common.ExtensionMethods;

[PublicAPI]
public static class EmailAddressStringExtensions
{
    public static string ExtractDnsDomain(this string emailAddress)
    {
        if (emailAddress == null)
        {
            throw new ArgumentNullException(nameof(emailAddress), "[NullGuard] emailAddress is null.");
        }

        string[] components = emailAddress.Split('@');

        if (components.Length != 2)
        {
            throw new ArgumentException("Invalid email address", nameof(emailAddress));
        }

        if (string.IsNullOrWhiteSpace(components[0]))
        {
            throw new ArgumentException("Invalid email address", nameof(emailAddress));
        }

        if (string.IsNullOrWhiteSpace(components[1]))
        {
            throw new ArgumentException("Invalid email address", nameof(emailAddress));
        }

        return components[1].ToLowerInvariant() ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String NorreVio.Common.ExtensionMethods.EmailAddressStringExtensions::ExtractDnsDomain(System.String)' is null.");
    }
}
