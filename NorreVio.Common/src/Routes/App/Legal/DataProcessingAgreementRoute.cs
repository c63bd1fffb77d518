/*
 * Fixed, parameterless route for the data processing agreement page under /legal.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Legal;

public class DataProcessingAgreementRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/legal/data-processing-agreement";
}
