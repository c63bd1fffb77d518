/*
 * Lets a member move their organisation from a paid plan to the free plan, but only after typing a
 * fixed confirmation phrase. BuildRenderTree first checks whether payments are enabled and whether
 * the organisation is complimentary. In either of those cases it shows a notice instead of the
 * form. Otherwise it wraps BuildFormContent in an EditForm whose valid submit runs
 * HandleValidSubmit. The text input writes into Model on every keystroke, and the submit button
 * stays disabled until that text exactly matches ConfirmationText.
 */
using System.ComponentModel.DataAnnotations;
using Blazored.Modal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Billing;
using NorreVio.Api.Contracts.Organizations.Payments;
using NorreVio.Api.Contracts.Plans;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages.Organizations.FieldDefaults;
using NorreVio.Common.Routes.Client.Pages.Organizations.Subscriptions;
using ILogger = Serilog.ILogger;

namespace NorreVio.App.Client.Pages.Organizations.Subscriptions;

[Authorize]
[Route("/organizations/{organizationId:guid}/subscription/cancel")]
[Layout (typeof(OrganizationLayout))]
public class Cancel : SafeComponentBase {

    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;
    [Inject] protected NavigationManager NavigationManager { get; set; } = null!;
    [Inject] protected OrganizationProvider OrganizationProvider { get; set; } = null!;
    [Inject] private ClientAppSettings ClientAppSettings { get; set; } = null!;

    /// <summary>
    /// Bound from the route's organizationId segment, and the guid constraint means the page only
    /// matches when that segment parses as a Guid. The same value feeds the plan change command and
    /// every link and redirect built here.
    /// </summary>
    [Parameter]
    [NotDefault]
    [Required]
    public Guid OrganizationId { get; set; } = Guid.Empty!;

    /// <summary>
    /// Reads OrganizationProvider.Value on every access, so each render uses the provider's current
    /// organisation.
    /// </summary>
    [Required]
    public OrganizationReadDto Organization => OrganizationProvider.Value;

    private FormModel Model { get; } = new();
    /// <summary>
    /// Used both as the bold instruction in the label and as the value CanSubmit compares against,
    /// so changing it keeps the two in step.
    /// </summary>
    private string ConfirmationText { get; } = "cancel-my-subscription";

    private class FormModel {
        [Required] public string ConfirmationText { get; set; } = null!;
    }

    /// <summary>
    /// String equality is ordinal and case-sensitive. Before anything is typed
    /// Model.ConfirmationText is null, so this is false. Typing "Cancel-My-Subscription", or adding
    /// a trailing space, also leaves it false.
    /// </summary>
    private bool CanSubmit => Model.ConfirmationText == ConfirmationText;

    /// <summary>
    /// Runs only after EditForm validation succeeds, and the Required attribute on FormModel makes
    /// validation fail for an empty field. Cancelling is done by changing the plan to the
    /// well-known free plan.
    /// </summary>
    private async Task HandleValidSubmit() {
        try {
            var command = new ChangePlanCommandV1(
                OrganizationId, WellKnownPlans.FreePlanId);
            // If this call throws, both the success alert and the redirect are skipped, and the
            // user stays on this page with the error alert.
            await ApiClient.Do(command);
            AlertCollection.Notify(Severity.Information, "Your subscription has been cancelled.");
            // Just go to the organisation's main subscription page again,
            // for now.
            NavigationManager.NavigateTo(
                new SubscriptionRoute(OrganizationId).RelativeUri.ToString());
        } catch (Exception exception) {
            // Every exception type is caught here, and only its message is shown as an error
            // alert.
            AlertCollection.Notify (Severity.Error, exception.Message);
        }
    }

    /// <summary>
    /// The two early returns mean the header and form never render when payments are off or access
    /// is complimentary. If both conditions hold, the payments notice wins.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        if (!ClientAppSettings.PaymentsEnabled) {
            builder.OpenComponent<PaymentsNotAvailableNotice>(0);
            builder.CloseComponent();
            return;
        }
        if (Organization.IsComplimentary) {
            builder.OpenComponent<ComplimentaryAccessNotice>(1);
            builder.CloseComponent();
            return;
        }
        builder.OpenComponent<PageHeader>(2);
        builder.AddComponentParameter(3, "Value", "Cancel subscription");
        builder.AddComponentParameter(4, "Level", 2);
        builder.CloseComponent();
        // Sequence numbers identify source positions for Blazor's diffing, so they stay fixed and
        // unique within this method.
        builder.OpenComponent<EditForm>(5);
        builder.AddComponentParameter(6, nameof(EditForm.Model), Model);
        builder.AddComponentParameter(7, nameof(EditForm.OnValidSubmit),
            EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        // The lambda ignores its EditContext argument and returns BuildFormContent as the
        // fragment. The form body is therefore produced by that method each time the EditForm
        // renders its content.
        builder.AddComponentParameter(8, nameof(EditForm.ChildContent),
            (RenderFragment<EditContext>)(_ => BuildFormContent));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder) {
        // Applies FormModel's Required attribute to the EditForm, so OnValidSubmit is not raised
        // for an empty confirmation field.
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "<p>Thank you for being a NorreVio customer.</p>");
        builder.AddMarkupContent(2,
            "<p>If you've decided to cancel your subscription and revert to a free account, that's okay. " +
            "We'll be sad, but if it's not a good fit right now then no hard feelings. " +
            "We hope to see you back again someday.</p>");
        builder.AddMarkupContent(3, "<h3>What will happen to emails my organisation members have already sent?</h3>");

        builder.OpenElement(4, "ul");
        builder.AddMarkupContent(5, "<li><strong>You won't see any ugly, broken links.</strong></li>");
        builder.AddMarkupContent(6, "<li><strong>All of the free tier functionality will continue to work.</strong></li>");
        builder.OpenElement(7, "li");
        builder.AddContent(8,
            "If your current usage is beyond the free tier, the normal limitations will apply. " +
            "You can read more about these on the ");
        builder.OpenElement(9, "a");
        builder.AddAttribute(10, "href", new StandingRoute(OrganizationId).RelativeUri);
        builder.AddContent(11, "Good Standing");
        builder.CloseElement();
        builder.AddContent(12, " page.");
        builder.OpenElement(13, "ul");
        builder.OpenElement(14, "li");
        builder.AddContent(15,
            "Some members' signatures will revert to the generic signature for your organisation. " +
            "You can see what that looks like on the ");
        builder.OpenElement(16, "a");
        builder.AddAttribute(17, "href", new EditRoute(OrganizationId).RelativeUri);
        builder.AddContent(18, "Field defaults");
        builder.CloseElement();
        builder.AddContent(19, " page.");
        builder.CloseElement();
        builder.AddMarkupContent(20,
            "<li>This means that your organisation's logo and generic contact details will appear " +
            "but each person's name and individual contact details will not.</li>");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(21, "li");
        builder.AddMarkupContent(22, "<strong>This service is free</strong> and will continue to work for as long as ");
        builder.OpenElement(23, "em");
        builder.AddContent(24, Organization.Name);
        builder.CloseElement();
        builder.AddContent(25, " exists on NorreVio.");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(26, "<h3>If you've been using a custom domain, you have more options:</h3>");
        builder.AddMarkupContent(27,
            "<ul><li>You still have the option above, i.e. do nothing and everything reverts to the free tier.</li>" +
            "<li>You can also re-point your organisation's signature DNS record to your own web servers, and serve your own signatures.</li>" +
            "<li>For more detailed information on seamless off-boarding, please see the Offboarding Guide.</li></ul>");
        builder.AddMarkupContent(28, "<h3>We do hope to see you return!</h3>");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "mb-3");
        builder.OpenElement(31, "label");
        builder.AddAttribute(32, "for", "confirmationText");
        builder.AddAttribute(33, "class", "form-label");
        builder.AddContent(34, "If you still wish to continue, please type ");
        builder.OpenElement(35, "strong");
        builder.AddContent(36, ConfirmationText);
        builder.CloseElement();
        builder.AddContent(37, " into the confirmation field below.");
        builder.CloseElement();
        builder.OpenElement(38, "input");
        builder.AddAttribute(39, "id", "confirmationText");
        builder.AddAttribute(40, "type", "text");
        builder.AddAttribute(41, "autocorrect", "off");
        builder.AddAttribute(42, "autocapitalize", "none");
        builder.AddAttribute(43, "class", "form-control");
        builder.AddAttribute(44, "value", BindConverter.FormatValue(Model.ConfirmationText));
        // Binding to oninput rather than onchange updates Model on each keystroke. Because the
        // binder's receiver is this component, the component re-renders afterwards, so the
        // button's disabled state follows the text as it is typed.
        builder.AddAttribute(45, "oninput", EventCallback.Factory.CreateBinder(
            this, value => Model.ConfirmationText = value, Model.ConfirmationText));
        // Tells the renderer that oninput changes the element's value, so its recorded value stays
        // in step with what the browser shows and re-renders don't overwrite the user's typing.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "mb-3");
        builder.OpenComponent<BlockButtons>(48);
        builder.AddComponentParameter(49, "Middle", (RenderFragment)(buttons => {
            buttons.OpenElement(50, "button");
            buttons.AddAttribute(51, "type", "submit");
            buttons.AddAttribute(52, "class", "btn btn-lg btn-danger");
            // Blazor omits a boolean attribute whose value is false, so disabled is present only
            // while CanSubmit is false.
            buttons.AddAttribute(53, "disabled", !CanSubmit);
            buttons.AddContent(54, "I understand the consequences. Cancel my subscription");
            buttons.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
