/*
 * Lists the discounts already applied to one organisation and offers a form for applying a
 * promotion code. The list is read from OrganizationsStateStore on each render. The component
 * calls BumpAppliedDiscounts whenever its parameters are set, and it re-renders when the store
 * raises OrganizationDiscountsChanged for this organisation. Submitting sends the code in an
 * ApplyDiscountCommandV1 and reports the outcome as an alert, without touching the store directly.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Blazored.Modal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Billing;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.App.Client.Pages.Organizations.Shared;

namespace NorreVio.App.Client.Pages.Organizations.Subscriptions;

[Layout(typeof(OrganizationLayout))]
public class Discounts : SafeComponentBase {

    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;
    [Inject] protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;

    [Parameter]
    [Required]
    public Guid OrganizationId { get; set; }

    /// <summary>
    /// Recomputed on every access, so each render sees whatever the store currently holds for
    /// OrganizationId. It is read twice per render, once for Any and once for the loop.
    /// </summary>
    private IReadOnlyCollection<string> AppliedDiscounts =>
        OrganizationsStateStore.AppliedDiscountsFor(OrganizationId);

    private FormModel _model = new FormModel ();

    private class FormModel {
        [Required]
        public string PromotionCode { get; set; } = null!;
    }

    /// <summary>
    /// Runs before the first render and again whenever parameters are set, so a new OrganizationId
    /// also gets BumpAppliedDiscounts called for it.
    /// </summary>
    protected override void OnParametersSet() {
        base.OnParametersSet();
        OrganizationsStateStore.BumpAppliedDiscounts(OrganizationId);
    }

    /// <summary>
    /// Hands DoNowThen.UndoOnDispose a subscribe action and a matching unsubscribe action for the
    /// same handler, so attaching and detaching are declared together.
    /// </summary>
    protected override void OnInitialized() {
        base.OnInitialized();
        DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.OrganizationDiscountsChanged +=
                OnOrganizationDiscountsChanged,
            () => OrganizationsStateStore.OrganizationDiscountsChanged -=
                OnOrganizationDiscountsChanged);
    }

    /// <summary>
    /// The event carries an organisation, and changes for any other Id are ignored. A match only
    /// triggers a re-render, which then re-reads AppliedDiscounts.
    /// </summary>
    private void OnOrganizationDiscountsChanged(OrganizationReadDto organization) {
        if (organization.Id != OrganizationId) return;
        StateHasChanged();
    }

    /// <summary>
    /// Reached only after validation passes, so PromotionCode is non-empty here. It is sent exactly
    /// as typed, with no trimming or case change.
    /// </summary>
    private async Task HandleValidSubmit() {
        try {
            var command = new ApplyDiscountCommandV1(
                OrganizationId, _model.PromotionCode);
            await ApiClient.Do(command);
            AlertCollection.Notify(
                Severity.Information, "The discount has been applied to your account. Thank you!");
        } catch (UserErrorApiClientException exception) {
            // Only UserErrorApiClientException becomes an alert, and any other exception from the
            // call escapes this handler. The typed code stays in the field after both success and
            // failure.
            AlertCollection.Notify(Severity.Error, exception.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-sm-6");
        builder.AddMarkupContent(4, "<h2>Applied discounts</h2>");
        if (AppliedDiscounts.Any()) {
            builder.OpenElement(5, "ul");
            // Each item reuses sequence numbers 6 and 7 without a key, so Blazor matches list
            // items by position between renders.
            foreach (var discount in AppliedDiscounts) {
                builder.OpenElement(6, "li");
                builder.AddContent(7, discount);
                builder.CloseElement();
            }
            builder.CloseElement();
        } else {
            builder.AddMarkupContent(8, "<p>None.</p>");
        }
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "col-sm-6");
        builder.AddMarkupContent(11, "<h2>Apply a discount</h2>");
        builder.OpenComponent<EditForm>(12);
        builder.AddComponentParameter(13, nameof(EditForm.Model), _model);
        builder.AddComponentParameter(14, nameof(EditForm.OnValidSubmit),
            EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        builder.AddComponentParameter(15, nameof(EditForm.ChildContent),
            (RenderFragment<EditContext>)(_ => BuildFormContent));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder builder) {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenComponent<FormField>(1);
        builder.AddComponentParameter(2, "Id", "promotionCode");
        builder.AddComponentParameter(3, "Label", "Promotion code");
        // Points the FormField's validation message at PromotionCode, so the Required error
        // appears with this field.
        builder.AddComponentParameter(4, "ValidationFor",
            (Expression<Func<object>>)(() => _model.PromotionCode));
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(field => {
            field.OpenComponent<InputText>(6);
            field.AddComponentParameter(7, "Id", "promotionCode");
            // class, autocorrect and autocapitalize are not InputText parameters, so they pass
            // through to the rendered input as attributes.
            field.AddComponentParameter(8, "class", "form-control");
            field.AddComponentParameter(9, "autocorrect", "off");
            field.AddComponentParameter(10, "autocapitalize", "none");
            field.AddComponentParameter(11, nameof(InputText.Value), _model.PromotionCode);
            // Value, ValueChanged and ValueExpression together do what @bind-Value would.
            // ValueExpression lets InputText locate its field in the EditContext for validation.
            // InputText raises ValueChanged on the change event, not on each keystroke.
            field.AddComponentParameter(12, nameof(InputText.ValueChanged),
                EventCallback.Factory.Create<string>(this, value => _model.PromotionCode = value));
            field.AddComponentParameter(13, nameof(InputText.ValueExpression),
                (Expression<Func<string>>)(() => _model.PromotionCode));
            field.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<BlockButtons>(14);
        // Static markup. The submit button posts the enclosing EditForm, so it needs no click
        // handler.
        builder.AddComponentParameter(15, "Right", (RenderFragment)(buttons => {
            buttons.AddMarkupContent(16,
                "<button role=\"button\" type=\"submit\" class=\"btn btn-primary\">Apply a discount</button>");
        }));
        builder.CloseComponent();
    }
}
