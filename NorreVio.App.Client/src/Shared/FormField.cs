/*
 * Wraps one form control with a Bootstrap label, optional help text and an optional validation
 * message, in that order inside a single div. The label's for attribute targets Id, so the child
 * control must carry the same id for a click on the label to focus it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Contracts.Validation;
using Microsoft.AspNetCore.Components.Forms;

namespace NorreVio.App.Client.Shared;

public class FormField : SafeComponentBase
{
    [Parameter, Required]
    public string Id { get; set; }

    [Parameter, Required]
    public string Label { get; set; }

    [Parameter, Optional]
    public string HelpText { get; set; }

    [Parameter, Optional]
    public Expression<Func<object>> ValidationFor { get; set; }

    [Parameter, Required]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// For an Id of "email" this gives "email-help", the id of the help div, which the child
    /// control can reference for accessibility.
    /// </summary>
    public string HelpId => Id + "-help";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-field mb-3");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "for", Id);
        builder.AddAttribute(4, "class", "form-label");
        builder.AddContent(5, Label);
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n    ");
        builder.AddContent(7, ChildContent);
        if (HelpText != null)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "id", HelpId);
            builder.AddAttribute(10, "class", "form-text");
            builder.AddContent(11, HelpText);
            builder.CloseElement();
        }
        // ValidationMessage needs a cascading EditContext, so ValidationFor should be set only
        // when the field sits inside an EditForm.
        if (ValidationFor != null)
        {
            builder.OpenComponent<ValidationMessage<object>>(12);
            builder.AddAttribute(13, "For", ValidationFor);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }
}
