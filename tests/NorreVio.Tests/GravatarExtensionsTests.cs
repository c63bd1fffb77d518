/*
 * Checks GravatarUrl against an MD5 of the trimmed, lower-cased ASCII address, written as
 * lower-case hex, with fixed size, default-image and rating query values.
 */
using System.Text;
using NorreVio.Common.ExtensionMethods;
using Xunit;

namespace NorreVio.Tests;

public class GravatarExtensionsTests
{
	[Theory]
	[InlineData("  Susan.Chandler@Example.COM ")]
	[InlineData("a.very.long.mailbox.name.that.spills.past.one.block@subdomain.example.com")] // > 55 bytes: two blocks
	[InlineData("abcdefghijklmnopqrstuvwxyzabcdefghijklmnopqrs@example.co")]                // exactly 56 bytes
	public void GravatarUrl_HashesTrimmedLowerCasedAddressWithMd5(string emailAddress)
	{
		// The expected hash comes from the library MD5, not from the code under test.
		var expectedHash = Convert.ToHexStringLower(
			System.Security.Cryptography.MD5.HashData(Encoding.ASCII.GetBytes(emailAddress.Trim().ToLowerInvariant())));

		Assert.Equal(
			$"https://www.gravatar.com/avatar/{expectedHash}?size=80&d=mp&r=g",
			emailAddress.GravatarUrl().ToString());
	}
}
