using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Api.Signature;

/// <summary>
/// Represents the absolute/relative URI for the signature's HTML card response.
/// </summary>
public class CardRoute : RazorRoute
{
	/// <summary>
	/// Relative template with no leading slash, so it resolves against a base address; only guid
	/// ids match.
	/// </summary>
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "person/{personId:guid}/signature/{signatureId:guid}/card.html";

	public CardRoute(Guid personId, Guid signatureId)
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
