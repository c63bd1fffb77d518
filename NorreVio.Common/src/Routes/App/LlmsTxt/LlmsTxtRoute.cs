/*
 * Fixed, parameterless route for the /llms.txt path at the site root.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.LlmsTxt;

public class LlmsTxtRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/llms.txt";
}
