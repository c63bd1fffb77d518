/*
 * Renders signature HTML from a DotLiquid template, and lists the variables a template refers to.
 * Generate supplies the app base URL plus each field, both top-level and under page.signature; any
 * parse or render exception becomes a red error page instead of being thrown. ExtractVariableNames
 * renders with no values and reads the names back from the VariableNotFoundException entries the
 * template records. That depends on each message quoting the variable's name.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using DotLiquid;
using DotLiquid.Exceptions;
using JetBrains.Annotations;
using NullGuard;
using NorreVio.Common.Configuration;
using System.Text.RegularExpressions;
using NorreVio.Common.DotLiquidFilters;
using System.Linq.Expressions;

namespace NorreVio.Common.SignatureHtmlGeneration;

public class SignatureHtmlGenerator : ISignatureHtmlGenerator
{
	/// <summary>
	/// Runs once, before any template in this class is parsed, so the extra filters are available
	/// to every template.
	/// </summary>
	static SignatureHtmlGenerator()
	{
		Template.RegisterFilter(typeof(DotLiquidAdditionalFilters));
	}
	
	/// <summary>
	/// The greedy capture takes everything between the first and last single quote on a line.
	/// </summary>
	private static readonly Regex _variableNameExtractionRegex = new("'(.+)'", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

	private const string _appBaseUrlVariableName = "AppBaseUrl";
	
	private readonly ILogger _logger;
	private readonly string _appBaseUrl;

	public SignatureHtmlGenerator([DisallowNull] ILogger logger, [DisallowNull]AppEndpointConfiguration appEndpoint)
	{
		if (logger == null) throw new ArgumentNullException(nameof(logger));
		if (appEndpoint == null) throw new ArgumentNullException(nameof(appEndpoint));
		_logger = logger;
		// Dropping a trailing slash lets templates write {{ AppBaseUrl }}/path without producing a
		// double slash.
		_appBaseUrl = appEndpoint.Endpoint.ToString().TrimEnd('/');
	}

	public string Generate(string templateHtml, IDictionary<string, string> fields)
	{
		if (templateHtml == null) throw new ArgumentNullException(nameof(templateHtml));
		if (fields == null) throw new ArgumentNullException(nameof(fields));
		
		string result;

		try
		{
			var template = Template.Parse(templateHtml);
			var fillables = new Hash();

			fillables.Add(_appBaseUrlVariableName, _appBaseUrl);

			// Each field is exposed both bare and under page.signature (nested, as Liquid reads
			// dotted names), so templates written for either form render; a field named
			// AppBaseUrl makes Add throw, producing the error page.
			var signature = new Hash();
			fillables.Add("page", new Hash { { "signature", signature } });
			foreach (var (field, value) in fields)
			{
				fillables.Add(field, value);
				signature.Add(field, value);
			}

			result = template.Render(fillables);
		}
		catch (Exception e)
		{
			result = $"<html><body style='color: red;'>{e.Message}</body></html>";
		}

		return result ?? throw new InvalidOperationException();
	}
	
	public string[] ExtractVariableNames(string templateHtml)
	{
		if (templateHtml == null) throw new ArgumentNullException(nameof(templateHtml));
		
		string[] variableNames;

		try
		{
			var template = Template.Parse(templateHtml);
			template.Render();
			variableNames = template.Errors
				.OfType<VariableNotFoundException>()
				.Select(ExtractVariableNameFromException)
				.Where(name => !name.Equals(_appBaseUrlVariableName, StringComparison.OrdinalIgnoreCase))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}
		catch (Exception)
		{
			// Any parse failure, or a message the regex cannot read, yields an empty list rather
			// than an error.
			variableNames = [];
		}

		return variableNames ?? throw new InvalidOperationException();
	}

	/// <summary>
	/// For a message quoting page.signature.Name, the split keeps Name, so bare and nested
	/// references give the same field. Single throws unless exactly one quoted span matches.
	/// </summary>
	private static string ExtractVariableNameFromException(VariableNotFoundException exception) =>
	_variableNameExtractionRegex.Matches(exception.Message).Select(m => m.Groups[1].Value).Single().Split(".", StringSplitOptions.RemoveEmptyEntries).Last();
}
