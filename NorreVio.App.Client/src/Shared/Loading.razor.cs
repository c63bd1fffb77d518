using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Pages;

namespace NorreVio.App.Client.Shared;

/// <summary>
/// Indeterminate loading placeholder: a Bootstrap spinner with an optional message.
/// Renders a plain-text <see cref="Message"/> below the spinner so a caller can say
/// what's loading. Leave <see cref="Message"/> empty to show the spinner alone.
/// </summary>
public class Loading : SafeComponentBase
{
	/// <summary>
	/// Optional; null, empty or whitespace all leave the spinner showing alone.
	/// </summary>
	[Parameter, Optional]
	public string? Message { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "text-center");
		// The visually hidden text gives screen readers something to announce even when no message
		// is set.
		builder.AddMarkupContent(2, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
		if (!string.IsNullOrWhiteSpace(Message))
		{
			builder.OpenElement(3, "p");
			builder.AddAttribute(4, "class", "text-muted mt-2");
			builder.AddContent(5, Message);
			builder.CloseElement();
		}
		builder.CloseElement();
	}
}
