/*
 * Fixed, parameterless route for the organization creation page; it takes no organization GUID.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Organizations;

public class CreateRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "organizations/create";
}
