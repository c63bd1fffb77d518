/*
 * Shows a confirmation dialog inside a Blazored modal before a signature is saved on an email
 * address that belongs to an organisation, and sends the user's choice back through the cascaded
 * modal instance. The render tree names the address and organisation, lists what the organisation
 * will control, how the template changes and that the move is one-way, then puts Cancel and Move
 * buttons into a BlockButtons layout, each closing the modal.
 */
namespace NorreVio.App.Client.Pages.Signatures;

using System.ComponentModel.DataAnnotations;
using Api.Contracts.Validation;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared;

public class MoveSignatureToOrganizationConfirmationModal : SafeComponentBase
{
    /// <summary>
    /// Supplied by the enclosing Blazored modal rather than by the caller; Confirm and Cancel close
    /// the dialog through it, so the component is meant to be rendered as modal content.
    /// </summary>
    [CascadingParameter, Required] public BlazoredModalInstance ModalInstance { get; set; } = null!;

    [Parameter, Required] public string OrganizationName { get; set; } = null!;

    [Parameter, Required] public string EmailAddress { get; set; } = null!;

    /// <summary>
    /// Read only in the available-template branch; when DefaultTemplateIsAvailable is false it is
    /// never rendered, so it may be null then.
    /// </summary>
    [Parameter, Optional] public string? DefaultTemplateName { get; set; }

    [Parameter, Required] public bool DefaultTemplateIsAvailable { get; set; }

    /// <summary>
    /// Closes with an Ok result carrying true, which the opener can tell apart from the Cancel
    /// result below.
    /// </summary>
    async Task Confirm() => await ModalInstance.CloseAsync(ModalResult.Ok(true));

    async Task Cancel() => await ModalInstance.CloseAsync(ModalResult.Cancel());

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.OpenElement(1, "strong");
        builder.AddContent(2, EmailAddress);
        builder.CloseElement();
        builder.AddContent(3, " belongs to ");
        builder.OpenElement(4, "strong");
        builder.AddContent(5, OrganizationName);
        builder.CloseElement();
        builder.AddMarkupContent(6, ". If you save this signature on that address:\n");
        builder.CloseElement();
        builder.AddMarkupContent(7, "\n\n");

        builder.OpenElement(8, "ul");
        builder.OpenElement(9, "li");
        builder.AddContent(10, OrganizationName);
        builder.AddContent(11, " will manage the signature, and its administrators will be able to edit it.");
        builder.CloseElement();

        if (DefaultTemplateIsAvailable)
        {
            builder.OpenElement(12, "li");
            builder.AddMarkupContent(13, "\n            The signature will switch to the organisation's default template, ");
            builder.AddContent(14, DefaultTemplateName);
            builder.AddMarkupContent(15, ", and be re-rendered. Your field values are kept,\n            but any field defaults which ");
            builder.AddContent(16, OrganizationName);
            builder.AddMarkupContent(17, " has set will apply.\n        ");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(18, "li");
            builder.AddMarkupContent(19, "\n            The organisation's default template is not currently available, so the signature will keep its current template until you choose another.\n            It will be re-rendered. Your field values are kept, but any field defaults which ");
            builder.AddContent(20, OrganizationName);
            builder.AddMarkupContent(21, " has set will apply.\n        ");
            builder.CloseElement();
        }

        builder.AddMarkupContent(22, "<li><strong>It can't be moved back</strong> to your previous email address.</li>");
        builder.CloseElement();
        builder.AddMarkupContent(23, "\n\n");

        builder.OpenComponent<BlockButtons>(24);
        // Each button is built inside its own RenderFragment, so RenderButton writes into a
        // separate builder and can restart its sequence numbers at 0. With OrganizationName
        // "Sales" the right button reads "Move to Sales".
        builder.AddAttribute(25, "Left", (RenderFragment)(left => RenderButton(left, "btn btn-outline-secondary", Cancel, "Cancel")));
        builder.AddAttribute(26, "Right", (RenderFragment)(right => RenderButton(right, "btn btn-primary", Confirm, "Move to " + OrganizationName)));
        builder.CloseComponent();
    }

    void RenderButton(RenderTreeBuilder builder, string cssClass, Func<Task> onClick, string text)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddAttribute(2, "type", "button");
        // Wraps the Task-returning handler in an EventCallback bound to this component, so Blazor
        // awaits Confirm or Cancel on click and then re-renders this component.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddContent(4, text);
        builder.CloseElement();
    }
}
