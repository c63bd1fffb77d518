using NorreVio.Api.Contracts.Validation;
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Account;

/// <summary>
/// The route for the accept terms of service page.
/// </summary>
public class AcceptTermsOfServiceRoute : RazorRoute
{
	/// <summary>
	/// Account-wide counterpart of the organization accept-terms route, without an id.
	/// </summary>
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/account/accept-terms";

	/// <summary>
	/// Optional return target after acceptance, carried in the query string.
	/// </summary>
	[QueryStringParameter]
	[Optional]
	public Uri? RedirectUrl { get; set; }
}
