/*
 * Checks that EditRoute builds its relative URI from the customer and template ids, and adds
 * RedirectUrl as an encoded query parameter only when it is set.
 */
using NorreVio.Common.Routes.Client.Pages.Templates;
using Xunit;

namespace NorreVio.Tests;

public class RazorRouteTests
{
	private static readonly Guid _customerId = Guid.Parse("11111111-2222-3333-4444-555555555555");
	private static readonly Guid _templateId = Guid.Parse("66666666-7777-8888-9999-000000000000");

	/// <summary>
	/// The expected query uses lowercase percent-escapes, so ':' becomes %3a and '&amp;' becomes
	/// %26. A null RedirectUrl adds no '?' at all.
	/// </summary>
	[Theory]
	[InlineData("https://app.example.com/back?a=1&b=2", "?RedirectUrl=https%3a%2f%2fapp.example.com%2fback%3fa%3d1%26b%3d2")]
	[InlineData(null, "")]
	public void RelativeUri_FillsRouteValuesAndEncodesSetQueryParameters(string? redirectUrl, string expectedQuery)
	{
		var route = new EditRoute(_customerId, _templateId)
		{
			RedirectUrl = redirectUrl == null ? null : new Uri(redirectUrl)
		};

		Assert.Equal(
			$"customers/{_customerId}/templates/{_templateId}/edit{expectedQuery}",
			route.RelativeUri.ToString());
	}
}
