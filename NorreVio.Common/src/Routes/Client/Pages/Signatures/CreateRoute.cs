/*
 * Route for creating a signature for one person; the person GUID fills the only placeholder of the
 * path.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Signatures;

public class CreateRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/person/{personId:guid}/signatures/create";

	public CreateRoute(Guid personId)
	{
		PersonId = personId;
	}

	public Guid PersonId { get; }
}
