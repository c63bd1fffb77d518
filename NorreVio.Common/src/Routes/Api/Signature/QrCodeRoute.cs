using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Api.Signature;

/// <summary>
/// Represents the route for a signature QR code.
/// </summary>
public class QrCodeRoute : RazorRoute
{
	/// <summary>
	/// The payload is a free text path segment and the trailing v1 marks the format of the URL.
	/// </summary>
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "api/qr-codes/{payload}/v1";

	public QrCodeRoute(string payload)
	{
		// A null payload would leave the path segment unfilled, so it is rejected.
		ArgumentNullException.ThrowIfNull(payload);
		Payload = payload;
	}

	public string Payload { get; }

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
