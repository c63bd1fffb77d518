/*
 * Fixed, parameterless route for the embed variant of the terms of service page.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Legal;

public class TermsOfServiceEmbedRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/legal/terms-of-service/embed";
}
