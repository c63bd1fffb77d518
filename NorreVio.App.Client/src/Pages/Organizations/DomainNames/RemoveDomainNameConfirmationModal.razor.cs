/*
 * A Blazored.Modal confirmation dialog that warns what removing DnsDomain changes and closes with
 * either Ok or Cancel; the opener awaits that result to decide whether to delete.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Modal;
using Blazored.Modal.Services;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Shared;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Organizations.DomainNames;

[Layout(typeof(OrganizationLayout))]
public class RemoveDomainNameConfirmationModal : SafeComponentBase
{
    /// <summary>
    /// Supplied by the modal host as a cascading value; Confirm and Cancel close the dialog through
    /// it, which completes the Result the opener awaits.
    /// </summary>
    [CascadingParameter]
    [Required]
    public BlazoredModalInstance ModalInstance { get; set; } = null!;

    [Parameter]
    [Required]
    public string DnsDomain { get; set; } = null!;

    private async Task Confirm()
    {
        // The list page tests only for cancellation, so the true payload does not change what
        // happens.
        await ModalInstance.CloseAsync(ModalResult.Ok(true));
    }

    private async Task Cancel()
    {
        await ModalInstance.CloseAsync(ModalResult.Cancel());
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddMarkupContent(1, "\n    Remove ");
        // DnsDomain goes through AddContent, so it is encoded as text while the fixed sentences
        // around it are raw markup; it appears three times, the last forming the signatures host
        // name.
        builder.AddContent(2, DnsDomain);
        builder.AddContent(3, "? Email addresses on ");
        builder.AddContent(4, DnsDomain);
        builder.AddMarkupContent(5, " will go back to being managed by the people who own them, and members stay in this organisation.\n    Signature images will be served from NorreVio instead of signatures.");
        builder.AddContent(6, DnsDomain);
        builder.AddMarkupContent(7, ", so emails you've already sent may stop showing their signature images.\n");
        builder.CloseElement();
        builder.AddMarkupContent(8, "\n\n");

        RenderFragment leftButtons = left =>
        {
            left.OpenElement(11, "button");
            left.AddAttribute(12, "class", "btn btn-outline-secondary");
            left.AddAttribute(13, "type", "button");
            left.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            left.AddContent(15, "Cancel");
            left.CloseElement();
        };

        RenderFragment rightButtons = right =>
        {
            right.OpenElement(17, "button");
            right.AddAttribute(18, "class", "btn btn-danger");
            right.AddAttribute(19, "type", "button");
            right.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            right.AddContent(21, "Remove");
            right.CloseElement();
        };

        // Cancel sits on the left and the destructive Remove on the right; both are type button,
        // so they act only through their click handlers.
        builder.OpenComponent<BlockButtons>(9);
        builder.AddAttribute(10, "Left", leftButtons);
        builder.AddAttribute(16, "Right", rightButtons);
        builder.CloseComponent();
    }
}
