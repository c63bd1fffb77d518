/*
 * Route for one person's template list; the person GUID is the only value and fills the single
 * placeholder.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Templates;

public class ListRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/person/{personId:guid}/templates";

	public ListRoute(Guid personId)
	{
		PersonId = personId;
	}

	public Guid PersonId { get; }
}
