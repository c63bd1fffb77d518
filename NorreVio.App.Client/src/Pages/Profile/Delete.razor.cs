/*
 * Renders the account deletion page and deletes the signed-in user's account once they type an
 * exact confirmation phrase and submit. The form model holds only the typed text; CanSubmit
 * compares it with RequiredConfirmationText, and the submit button receives the negation as its
 * ShouldDisable condition. On a valid submit, HandleValidSubmit sends the delete command, shows
 * two timed farewell alerts, signs the user out and reloads the site at the index route. Any
 * exception along that path stops the sequence and is shown as an error alert instead.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Person;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.Authentication;
using NorreVio.App.Client.Pages.Profile.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.App.Legal;
using NorreVio.Common.Routes.Client.Pages;

namespace NorreVio.App.Client.Pages.Profile;

[Route("/account/delete")]
[Authorize]
[Layout(typeof(ProfileLayout))]
public class Delete : SafeComponentBase
{
    [Inject] protected IApiClient ApiClient { get; set; } = default!;
    [Inject] protected AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
    [Inject] protected NavigationManager NavigationManager { get; set; } = default!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = default!;
    [Inject] protected PersonProvider PersonProvider { get; set; } = default!;

    /// <summary>
    /// Shared with the submit button so the button and the delete handler refer to the same Busy
    /// object.
    /// </summary>
    private Busy Busy { get; } = new();
    private DeleteAccountFormModel FormModel { get; } = new();

    /// <summary>
    /// Used both in the label shown to the user and in the CanSubmit check, so the displayed phrase
    /// and the required phrase cannot drift apart.
    /// </summary>
    private string RequiredConfirmationText => "I understand the consequences. Permanently delete my account.";
    /// <summary>
    /// An exact, case-sensitive comparison: a lowercase version or a trailing space yields false,
    /// and the initial null value yields false too.
    /// </summary>
    private bool CanSubmit => FormModel.ConfirmationText == RequiredConfirmationText;

    /// <summary>
    /// The steps run in a fixed order: delete, two alerts about two seconds apart, sign out, then a
    /// full reload. If the delete call throws, no sign-out or navigation happens.
    /// </summary>
    private async Task HandleValidSubmit()
    {
        using var _ = Busy.Start("Deleting your account...");

        try
        {
            var command = new DeletePersonCommandV1();

            await ApiClient.Do(command);

            AlertCollection.Notify(Severity.Information, "Your account has been permanently deleted.");

            // The delays keep the page in place so each alert is visible before the next step.
            await Task.Delay(TimeSpan.FromSeconds(2));

            AlertCollection.Notify(Severity.Information, "We're sorry to see you go, and hope to see you again soon!");

            await Task.Delay(TimeSpan.FromSeconds(2));

            // Casts to the app's own provider type because the base AuthenticationStateProvider
            // has no SignOut method.
            await ((NorreVioAuthenticationStateProvider)AuthenticationStateProvider).SignOut(CancellationToken.None);

            // forceLoad makes the browser perform a full page load instead of client-side
            // navigation, which discards the in-memory client state of the deleted account.
            NavigationManager.NavigateTo(new IndexRoute().RelativeUri.ToString(), forceLoad: true);

        }
        catch (Exception e)
        {
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Delete account");
        builder.AddComponentParameter(2, "Divider", true);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenComponent<EditForm>(4);
        builder.AddComponentParameter(5, "Model", FormModel);
        // Invoked only after the DataAnnotationsValidator passes, which requires ConfirmationText
        // to be non-empty.
        builder.AddComponentParameter(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(8);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(9, "\n\n    ");

            formBuilder.OpenElement(10, "div");
            formBuilder.AddAttribute(11, "class", "mb-3");
            formBuilder.AddMarkupContent(12, "<h2>Please read this carefully. It's not the usual deletion warning.</h2>\n\n        ");
            formBuilder.AddMarkupContent(13, "<h3>We'll be sad to see you go.</h3>\n        ");
            formBuilder.AddMarkupContent(14,
                "<p>\n            We're sorry that NorreVio isn't the right fit for you at the moment, and we'd love to see you back in the future.\n" +
                "            We've worked hard to make offboarding as easy as onboarding.\n        </p>\n\n        ");
            formBuilder.AddMarkupContent(15, "<h3>What happens when I delete my account?</h3>\n        ");
            formBuilder.OpenElement(16, "p");
            formBuilder.AddMarkupContent(17,
                "\n            Your account disappears forever. We will delete all of your personal information in accordance with\n            our ");
            formBuilder.OpenElement(18, "a");
            formBuilder.AddAttribute(19, "href", new PrivacyRoute().RelativeUri);
            formBuilder.AddContent(20, "privacy policy");
            formBuilder.CloseElement();
            formBuilder.AddMarkupContent(21, ".\n        ");
            formBuilder.CloseElement();
            formBuilder.AddMarkupContent(22, "\n        ");
            formBuilder.AddMarkupContent(23,
                "<p><em>All the signatures on emails already sent</em> will revert to a placeholder with no\n" +
                "            personally-identifying information. Signing up for a new account, even with the same email address, will\n" +
                "            <strong>not</strong> reinstate those signatures - they will be gone forever.\n        </p>");
            formBuilder.CloseElement();
            formBuilder.AddMarkupContent(24, "\n\n    ");

            formBuilder.OpenElement(25, "div");
            formBuilder.AddAttribute(26, "class", "mb-3");
            formBuilder.OpenElement(27, "label");
            formBuilder.AddAttribute(28, "for", "confirmationText");
            formBuilder.AddAttribute(29, "class", "form-label");
            formBuilder.AddContent(30, "If you wish to continue, please type ");
            formBuilder.OpenElement(31, "strong");
            formBuilder.AddContent(32, RequiredConfirmationText);
            formBuilder.CloseElement();
            formBuilder.AddContent(33, " into the confirmation field below.");
            formBuilder.CloseElement();
            formBuilder.AddMarkupContent(34, "\n        ");
            formBuilder.OpenElement(35, "input");
            formBuilder.AddAttribute(36, "id", "confirmationText");
            formBuilder.AddAttribute(37, "type", "text");
            formBuilder.AddAttribute(38, "autocorrect", "off");
            formBuilder.AddAttribute(39, "autocapitalize", "none");
            formBuilder.AddAttribute(40, "class", "form-control");
            // The value attribute shows the model's current text and the binder writes each edit
            // back to FormModel.ConfirmationText.
            formBuilder.AddAttribute(41, "value", BindConverter.FormatValue(FormModel.ConfirmationText));
            // Binding to oninput rather than onchange updates the model on each keystroke, so
            // CanSubmit changes as the user types instead of only when the field loses focus.
            formBuilder.AddAttribute(42, "oninput",
                EventCallback.Factory.CreateBinder(this, (string value) => FormModel.ConfirmationText = value, FormModel.ConfirmationText));
            // Declares value as the attribute this event updates, so the renderer does not fight
            // the browser over the input's contents.
            formBuilder.SetUpdatesAttributeName("value");
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.AddMarkupContent(43, "\n\n    ");

            formBuilder.OpenElement(44, "div");
            formBuilder.AddAttribute(45, "class", "mb-3");
            formBuilder.OpenComponent<BusyButton>(46);
            formBuilder.AddComponentParameter(47, "Busy", Busy);
            // Negates CanSubmit inside a delegate so the current typed text is read each time the
            // condition is evaluated.
            formBuilder.AddComponentParameter(48, "ShouldDisable", new Func<bool>(() => !CanSubmit));
            formBuilder.AddComponentParameter(49, "type", "submit");
            formBuilder.AddComponentParameter(50, "class", "btn btn-lg btn-danger");
            formBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(contentBuilder =>
                contentBuilder.AddMarkupContent(52, "\n            I understand the consequences. Permanently delete my account\n        ")));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Holds only the typed confirmation text; the exact-phrase rule lives in CanSubmit, not in an
    /// attribute here.
    /// </summary>
    public class DeleteAccountFormModel
    {
        /// <summary>
        /// Starts as null, which fails the Required check, so an untouched field cannot pass
        /// validation.
        /// </summary>
        [Required] public string ConfirmationText { get; set; } = null!;
    }
}
