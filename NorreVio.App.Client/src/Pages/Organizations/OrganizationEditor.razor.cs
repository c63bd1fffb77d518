/*
 * Renders a shared organization form bound to an OrganizationEditModel. It shows the name, a logo
 * URL with an image preview, a billing contact picked from the supplied administrators, and the
 * location. Optional caller content and a submit button follow. Each input pushes changes into the
 * edit model through ValueChanged callbacks, and the model in turn writes them into its wrapped
 * DTO. DataAnnotationsValidator checks the model's attributes, and only a valid submit invokes the
 * caller's OnValidSubmit. The caller owns the Busy instance, so the submit button reflects
 * whatever busy state the caller starts.
 */
using NorreVio.Api.Contracts.Person;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Shared;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.App.Client.Pages.Organizations;

[Layout(typeof(OrganizationLayout))]
public class OrganizationEditor : SafeComponentBase
{
    /// <summary>
    /// Serves both as the EditForm model and as the target of every field callback. Passing a
    /// different instance makes EditForm build a new edit context, dropping earlier validation
    /// state.
    /// </summary>
    [Parameter, Required]
    public OrganizationEditModel EditModel { get; set; } = null!;

    /// <summary>
    /// Wrapped in an EventCallback when rendered, so this component re-renders after the returned
    /// task completes.
    /// </summary>
    [Parameter, Required]
    public Func<Task> OnValidSubmit { get; set; } = null!;

    [Parameter, Required]
    public string SubmitButtonText { get; set; } = null!;

    /// <summary>
    /// Supplies the only choices offered for the billing contact.
    /// </summary>
    [Parameter, Required]
    public IReadOnlyCollection<PersonReadDto> Administrators { get; set; } = null!;

    /// <summary>
    /// Supplied by the caller, who starts and ends busy scopes around its own submit work.
    /// </summary>
    [Parameter, Required]
    public Busy Busy { get; set; } = null!;

    [Parameter, Optional]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddComponentParameter(1, "Model", EditModel);
        // The EditContext argument EditForm passes is discarded, and the caller's delegate takes
        // no arguments.
        builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
        builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(_ => BuildFormContent));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenComponent<FormField>(1);
        builder.AddComponentParameter(2, "Id", "name");
        builder.AddComponentParameter(3, "Label", "Organisation name");
        // Tells FormField which property's validation messages to show. The null-forgiving
        // operator only silences nullability inside the expression.
        builder.AddComponentParameter(4, "ValidationFor", (Expression<Func<object>>)(() => EditModel.Name!));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(fieldBuilder =>
        {
            fieldBuilder.OpenComponent<InputText>(6);
            fieldBuilder.AddComponentParameter(7, "Id", "name");
            fieldBuilder.AddComponentParameter(8, "class", "form-control");
            fieldBuilder.AddComponentParameter(9, "Value", EditModel.Name);
            // Together with Value and ValueExpression, this reproduces two-way binding. InputText
            // needs ValueExpression to identify the model field for validation messages.
            fieldBuilder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string?>(this, value => EditModel.Name = value));
            fieldBuilder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string?>>)(() => EditModel.Name));
            fieldBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormField>(12);
        builder.AddComponentParameter(13, "Id", "logoUrl");
        builder.AddComponentParameter(14, "Label", "Logo URL");
        builder.AddComponentParameter(15, "ValidationFor", (Expression<Func<object>>)(() => EditModel.LogoUrl!));
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(fieldBuilder =>
        {
            fieldBuilder.OpenElement(17, "div");
            fieldBuilder.AddAttribute(18, "class", "input-group");
            fieldBuilder.OpenElement(19, "span");
            fieldBuilder.AddAttribute(20, "class", "input-group-text");
            fieldBuilder.OpenElement(21, "img");
            fieldBuilder.AddAttribute(22, "class", "img img-fluid input-image-preview");
            // Adds alt with no value, so the preview image carries an empty alt attribute.
            fieldBuilder.AddAttribute(23, "alt");
            // Bound to the current LogoUrl, so the preview changes after the URL input commits a
            // new value. A null Uri leaves src out of the element.
            fieldBuilder.AddAttribute(24, "src", EditModel.LogoUrl);
            fieldBuilder.CloseElement();
            fieldBuilder.CloseElement();
            fieldBuilder.OpenComponent<InputUri>(25);
            fieldBuilder.AddComponentParameter(26, "Id", "logoUrl");
            fieldBuilder.AddComponentParameter(27, "class", "form-control");
            fieldBuilder.AddComponentParameter(28, "type", "url");
            fieldBuilder.AddComponentParameter(29, "placeholder", "https://example.com/logo.svg");
            fieldBuilder.AddComponentParameter(30, "Value", EditModel.LogoUrl);
            fieldBuilder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<Uri?>(this, value => EditModel.LogoUrl = value));
            fieldBuilder.AddComponentParameter(32, "ValueExpression", (Expression<Func<Uri?>>)(() => EditModel.LogoUrl));
            fieldBuilder.CloseComponent();
            fieldBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormField>(33);
        builder.AddComponentParameter(34, "Id", "billingContact");
        builder.AddComponentParameter(35, "Label", "Billing/administrative contact");
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(fieldBuilder =>
        {
            // Only Value and ValueChanged are supplied, and the chosen person's id is written
            // straight onto the model.
            fieldBuilder.OpenComponent<PersonDropdown>(37);
            fieldBuilder.AddComponentParameter(38, "Id", "billingContact");
            fieldBuilder.AddComponentParameter(39, "People", Administrators);
            fieldBuilder.AddComponentParameter(40, "Value", EditModel.BillingContactId);
            fieldBuilder.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => EditModel.BillingContactId = value));
            fieldBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormField>(42);
        builder.AddComponentParameter(43, "Id", "location");
        builder.AddComponentParameter(44, "Label", "Location");
        builder.AddComponentParameter(45, "ValidationFor", (Expression<Func<object>>)(() => EditModel.Location!));
        builder.AddAttribute(46, "ChildContent", (RenderFragment)(fieldBuilder =>
        {
            fieldBuilder.OpenComponent<InputText>(47);
            fieldBuilder.AddComponentParameter(48, "Id", "location");
            fieldBuilder.AddComponentParameter(49, "class", "form-control");
            fieldBuilder.AddComponentParameter(50, "Value", EditModel.Location);
            fieldBuilder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<string?>(this, value => EditModel.Location = value));
            fieldBuilder.AddComponentParameter(52, "ValueExpression", (Expression<Func<string?>>)(() => EditModel.Location));
            fieldBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // Places caller content between the fields and the buttons. A null ChildContent renders
        // nothing.
        builder.AddContent(53, ChildContent);

        builder.OpenComponent<BlockButtons>(54);
        // Only the Right slot of BlockButtons is filled, so the submit button sits alone on that
        // side.
        builder.AddAttribute(55, "Right", (RenderFragment)(buttonsBuilder =>
        {
            buttonsBuilder.OpenComponent<BusyButton>(56);
            buttonsBuilder.AddComponentParameter(57, "Busy", Busy);
            buttonsBuilder.AddComponentParameter(58, "role", "button");
            buttonsBuilder.AddComponentParameter(59, "type", "submit");
            buttonsBuilder.AddComponentParameter(60, "class", "btn btn-primary");
            // The caller decides the label, for example different wording for creating versus
            // editing.
            buttonsBuilder.AddAttribute(61, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(62, SubmitButtonText)));
            buttonsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
