/*
 * Route for a signature's setup page, identified by person and signature GUID, which fill the two
 * path placeholders in constructor order.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Signatures;

public class SetupRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/person/{personId:guid}/signatures/{signatureId:guid}/setup";

	public SetupRoute(Guid personId, Guid signatureId)
	{
		PersonId = personId;
		SignatureId = signatureId;
	}

	public Guid PersonId { get; }

	public Guid SignatureId { get; }
}
