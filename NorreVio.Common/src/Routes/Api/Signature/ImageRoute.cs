/*
 * Names the signature image path, person/{personId}/signature/{signatureId}/sig.png, built from
 * two GUIDs; unlike the CDN image route, its template has no revision segment.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Api.Signature;

/// <summary>
/// Represents the route for a signature image.
/// </summary>
public class ImageRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "person/{personId:guid}/signature/{signatureId:guid}/sig.png";

	public ImageRoute(Guid personId, Guid signatureId)
	{
		PersonId = personId;
		SignatureId = signatureId;
	}

	public Guid PersonId { get; }

	public Guid SignatureId { get; }
}
