/*
 * Turns an email address into a Gravatar image link. It checks the address and size, normalizes
 * the address, hashes its UTF-8 bytes and puts the hash and size into the avatar URL.
 */
using System.Text;
using JetBrains.Annotations;

namespace NorreVio.Common.ExtensionMethods;

[PublicAPI]
public static class GravatarExtensions
{
    /// <summary>
    /// Builds an avatar link from the hash of the trimmed, lower-cased address. Size must be from
    /// 16 to 1024 inclusive.
    /// </summary>
    public static Uri GravatarUrl(this string emailAddress, int size = 80)
    {
        if (emailAddress == null)
        {
            throw new ArgumentNullException(nameof(emailAddress), "[NullGuard] emailAddress is null.");
        }

        // Both size checks run before any hashing, so a size of 15 or 1025 throws without the
        // address being used.
        if (size < 16)
        {
            throw new ArgumentOutOfRangeException(nameof(size), "Size must be at least 16");
        }

        if (size > 1024)
        {
            throw new ArgumentOutOfRangeException(nameof(size), "Size must be no more than 1024");
        }

        var trimmedLower = emailAddress.Trim().ToLowerInvariant();
        var md5Hash = MD5.Calculate(Encoding.UTF8.GetBytes(trimmedLower));
        return new Uri(
                $"https://www.gravatar.com/avatar/{md5Hash}?size={size}&d=mp&r=g") ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Uri NorreVio.Common.ExtensionMethods.GravatarExtensions::GravatarUrl(System.String,System.Int32)' is null.");
    }
}
