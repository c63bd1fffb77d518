// Stand-in for the Blazored.Modal package, which no registry here serves: only the members
// NorreVio's client calls. One open modal: an overlay with a dialog holding the title, a close
// button and the shown component, which receives its BlazoredModalInstance as a cascading value.
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazored.Modal;

internal sealed class ModalDialog : ComponentBase
{
    [Parameter] public ModalReference Reference { get; set; } = null!;

    [Parameter] public BlazoredModalInstance Instance { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var titleId = $"modal-title-{Reference.Id:n}";

        // The overlay has no click handler, so clicking outside the dialog never closes it in this
        // stub. Blazored.Modal, unlike this stub, cancels the modal on a background click by
        // default.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "blazored-modal-overlay");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "blazored-modal");
        builder.AddAttribute(4, "role", "dialog");
        builder.AddAttribute(5, "aria-modal", "true");
        builder.AddAttribute(6, "aria-labelledby", titleId);

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "blazored-modal-header");
        builder.OpenElement(9, "h3");
        builder.AddAttribute(10, "id", titleId);
        builder.AddAttribute(11, "class", "blazored-modal-title");
        builder.AddContent(12, Reference.Title);
        builder.CloseElement();
        builder.OpenElement(13, "button");
        builder.AddAttribute(14, "type", "button");
        builder.AddAttribute(15, "class", "blazored-modal-close");
        builder.AddAttribute(16, "aria-label", "Close");
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Instance.CancelAsync));
        builder.AddContent(18, "×");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "blazored-modal-content");
        builder.OpenComponent<CascadingValue<BlazoredModalInstance>>(21);
        builder.AddComponentParameter(22, "Value", Instance);
        builder.AddComponentParameter(23, "IsFixed", true);
        builder.AddComponentParameter(24, "ChildContent", (RenderFragment)RenderShownComponent);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderShownComponent(RenderTreeBuilder builder)
    {
        builder.OpenComponent(0, Reference.ComponentType);
        foreach (var (name, value) in Reference.Parameters)
            builder.AddComponentParameter(1, name, value);
        builder.CloseComponent();
    }
}
