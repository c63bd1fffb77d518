using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Api.Signature;

/// <summary>
/// The route for generating an API URI for a QR code encapsulating the all components of a signature and optionally the URL of a profile picture.
/// </summary>
public class QrCodeWithImageRoute : RazorRoute
{
	/// <summary>
	/// Both payload and image URL go into path segments, so the image URL must be carried as one
	/// segment.
	/// </summary>
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "api/qr-codes/{payload}/image/{imageUrl}/v1";

	public QrCodeWithImageRoute(string payload, Uri imageUrl)
	{
		ArgumentNullException.ThrowIfNull(payload);
		// Both values fill required path segments, so neither may be null.
		ArgumentNullException.ThrowIfNull(imageUrl);

		Payload = payload;
		ImageUrl = imageUrl;
	}

	public string Payload { get; }

	public Uri ImageUrl { get; }

	/// <summary>
	/// Gets the absolute URI for this route using the specified <paramref name="apiBaseUrl"/>.
	/// </summary>
	/// <param name="apiBaseUrl">The API's base absolute URL.</param>
	[SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "It is validated by our code pipeline.")]
	public Uri AbsoluteUri(Uri apiBaseUrl)
	{
		ArgumentNullException.ThrowIfNull(apiBaseUrl);

		// Relative paths join after the base's last slash, so a base path needs a trailing slash
		// to keep its segment.
		return new Uri(apiBaseUrl, RelativeUri);
	}
}
