/*
 * Tests SignatureHtmlGenerator's Liquid rendering and its variable-name extraction. The generator
 * uses a silent logger and an app endpoint that ends in a slash.
 */
using NorreVio.Common.Configuration;
using NorreVio.Common.SignatureHtmlGeneration;
using Xunit;

namespace NorreVio.Tests;

public class SignatureHtmlGeneratorTests
{
	private static readonly SignatureHtmlGenerator _generator = new(
		Serilog.Core.Logger.None,
		new AppEndpointConfiguration { Endpoint = new Uri("https://app.example.com/") });

	[Fact]
	public void Generate_RendersBothFieldFormsAndAppBaseUrlWithoutTrailingSlash()
	{
		// Both the bare name and the page.signature. form resolve to the same field. AppBaseUrl
		// loses its trailing slash, so "{{ AppBaseUrl }}/x" gives one slash, not two.
		var html = _generator.Generate(
			"{{ GivenName }}|{{ page.signature.GivenName }}|{{ AppBaseUrl }}/x",
			new Dictionary<string, string> { ["GivenName"] = "Susan" });

		Assert.Equal("Susan|Susan|https://app.example.com/x", html);
	}

	[Fact]
	public void Generate_UnparseableTemplateGivesRedErrorPage()
	{
		// A template that fails to parse does not throw. Generate returns a red HTML page that
		// includes the parser's message.
		var html = _generator.Generate("{% if %}x{% endif %}", new Dictionary<string, string>());

		Assert.StartsWith("<html><body style='color: red;'>", html);
		Assert.Contains("Syntax Error in 'if' tag", html);
	}

	[Fact]
	public void ExtractVariableNames_ReducesToLastSegmentDistinctWithoutAppBaseUrl()
	{
		// Each page.signature.X reduces to X, and duplicates are dropped in first-seen order, so
		// the second GivenName goes. AppBaseUrl is left out.
		var names = _generator.ExtractVariableNames(
			"{{ GivenName }} {{ page.signature.FamilyName }} {{ AppBaseUrl }} {{ page.signature.GivenName }}");

		Assert.Equal(["GivenName", "FamilyName"], names);
	}
}
