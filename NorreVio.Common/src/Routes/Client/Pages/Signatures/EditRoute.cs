/*
 * Route for editing one signature by person and signature GUID; RedirectUrl sits outside the path
 * template, is set after construction, and may stay null.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Signatures;

public class EditRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "person/{personId:guid}/signatures/{signatureId:guid}/edit";

	public EditRoute(Guid personId, Guid signatureId)
	{
		PersonId = personId;
		SignatureId = signatureId;
	}

	public Guid PersonId { get; }

	public Guid SignatureId { get; }

	[QueryStringParameter]
	public Uri? RedirectUrl { get; set; }
}
