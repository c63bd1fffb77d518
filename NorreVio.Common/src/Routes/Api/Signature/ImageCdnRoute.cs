using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Api.Signature;

/// <summary>
/// Represents the route for a signature image when cached on the CDN.
/// </summary>
public class ImageCdnRoute : RazorRoute
{
	/// <summary>
	/// The revision guid gives each signature revision its own path, so a new revision is fetched
	/// under a new URL.
	/// </summary>
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "person/{personId:guid}/signature/{signatureId:guid}/{revision:guid}/sig.png";

	public ImageCdnRoute(Guid personId, Guid signatureId, Guid revision)
	{
		PersonId = personId;
		SignatureId = signatureId;
		Revision = revision;
	}

	public Guid PersonId { get; }

	public Guid SignatureId { get; }

	public Guid Revision { get; }

	/// <summary>
	/// Gets the absolute URI for this route using the specified <paramref name="cdnBaseUri"/>.
	/// </summary>
	/// <param name="cdnBaseUri">The CDN's base absolute URL, e.g. 'https://something.azureedge.net'.</param>
	[SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "It is validated by our code pipeline.")]
	public Uri AbsoluteUri(Uri cdnBaseUri)
	{
		// Rejects a null base before the Uri is built.
		ArgumentNullException.ThrowIfNull(cdnBaseUri);

		// The template has no leading slash, so it is appended to the base's path; a base path
		// without a trailing slash loses its last segment.
		return new Uri(cdnBaseUri, RelativeUri);
	}
}
