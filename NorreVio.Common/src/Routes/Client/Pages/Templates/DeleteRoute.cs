/*
 * Route for deleting one template, keyed by customer and template GUIDs in the path; RedirectUrl
 * is a separate, settable value outside the path that may stay null.
 */
using NorreVio.Api.Contracts.Validation;
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.Client.Pages.Templates;

public class DeleteRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "customers/{customerId:guid}/templates/{templateId:guid}/delete";

	public DeleteRoute(Guid customerId, Guid templateId)
	{
		CustomerId = customerId;
		TemplateId = templateId;
	}

	public Guid CustomerId { get; }

	public Guid TemplateId { get; }

	[QueryStringParameter]
	[Optional]
	public Uri? RedirectUrl { get; set; }
}
