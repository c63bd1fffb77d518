using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Api.Signature;

/// <summary>
/// Represents the URI for a signature's HTML page.
/// </summary>
public class PageRoute : RazorRoute
{
	/// <summary>
	/// Relative template with no leading slash; only guid ids match, and the page is index.html
	/// under the signature.
	/// </summary>
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "person/{personId:guid}/signature/{signatureId:guid}/index.html";

	public PageRoute(Guid personId, Guid signatureId)
	{
		PersonId = personId;
		SignatureId = signatureId;
	}

	/// <summary>
	/// The identifier for the person.
	/// </summary>
	public Guid PersonId { get; }

	/// <summary>
	/// The identifier for the signature.
	/// </summary>
	public Guid SignatureId { get; }
}
