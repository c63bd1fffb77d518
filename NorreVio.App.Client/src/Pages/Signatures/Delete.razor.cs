/*
 * Confirmation page for deleting a signature. It shows a preview of the signature and a warning,
 * and the user must type the signature's slug before the submit button is enabled. On a valid
 * submit it sends a delete command and returns to the signature list. The signature is read from
 * SignatureStateStore on every access, and three store subscriptions re-render the page when that
 * data changes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages.Signatures;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Signatures
{
    [Authorize]
    [Route("person/{personId:guid}/signatures/{signatureId:guid}/delete")]
    public class Delete : SafeComponentBase
    {
        [Inject] protected IApiClient ApiClient { get; set; } = null!;
        [Inject] protected NavigationManager NavigationManager { get; set; } = null!;
        [Inject] protected SignatureStateStore SignatureStateStore { get; set; } = null!;

        [Parameter, Required, NotDefault] public Guid PersonId { get; set; }
        [Parameter, Required, NotDefault] public Guid SignatureId { get; set; }

        [Required]
        public SignatureReadDto Signature => SignatureStateStore.Signature(PersonId, SignatureId);

        private string? ConfirmationText => Signature?.Slug;

        private DeleteSignatureFormModel FormModel { get; } = new();

        /// <summary>
        /// String == is an exact, case-sensitive comparison. With slug "team-2024", typing
        /// "Team-2024" keeps the button disabled, while "team-2024" enables it.
        /// </summary>
        private bool CanSubmit => FormModel.ConfirmationText == ConfirmationText;

        protected override void OnInitialized()
        {
            // Signature-specific events re-render only when they concern this page's signature.
            // The general StateHasChanged event below re-renders on any store change.
            DoNowThen.UndoOnDispose(
                () => SignatureStateStore.SignatureChanged += OnSignatureChanged,
                () => SignatureStateStore.SignatureChanged -= OnSignatureChanged
            );

            DoNowThen.UndoOnDispose(
                () => SignatureStateStore.SignatureDeparted += OnSignatureDeparted,
                () => SignatureStateStore.SignatureDeparted -= OnSignatureDeparted
            );

            DoNowThen.UndoOnDispose(
                () => SignatureStateStore.StateHasChanged += StateHasChanged,
                () => SignatureStateStore.StateHasChanged -= StateHasChanged
            );
        }

        private void OnSignatureDeparted(SignatureReadDto signature)
        {
            // Events for other signatures are ignored, so edits elsewhere in the store don't
            // re-render this page.
            if (signature.Id != SignatureId)
                return;

            StateHasChanged();
        }

        private void OnSignatureChanged(SignatureReadDto signature)
        {
            // Same id filter as OnSignatureDeparted.
            if (signature.Id != SignatureId)
                return;

            StateHasChanged();
        }

        private async Task HandleValidSubmit()
        {
            // The command carries only the two route ids. The typed confirmation is checked in the
            // browser through CanSubmit and the Required validator.
            var command = new DeleteSignatureCommandV1(PersonId, SignatureId);
            await ApiClient.Do(command);

            // Navigation runs only after the delete call completes without throwing.
            NavigationManager.NavigateTo(new ListRoute(PersonId).RelativeUri.ToString());
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageHeader>(0);
            builder.AddComponentParameter(1, "Value", "Delete a signature");
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n\n");

            builder.OpenElement(3, "img");
            builder.AddAttribute(4, "class", "img img-fluid m-3 signature-delete-preview");
            // Src is read from the live Signature, so the preview follows store updates.
            builder.AddAttribute(5, "src", Signature.Src);
            builder.AddAttribute(6, "alt", "Signature preview");
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n\n");

            builder.OpenComponent<EditForm>(8);
            builder.AddComponentParameter(9, "Model", FormModel);
            builder.AddComponentParameter(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            // The EditContext argument is not used; the fragment always renders BuildFormContent.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // The validator applies the Required rule on ConfirmationText, so an empty field fails
            // validation and OnValidSubmit is not called.
            builder.OpenComponent<DataAnnotationsValidator>(12);
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\n\n    ");

            builder.OpenElement(14, "div");
            // Markup content is inserted as raw HTML, which is why the quotes below are written as
            // &quot; entities.
            builder.AddMarkupContent(15, "<h2>Please read this carefully. It's not the usual deletion warning.</h2>\n        ");
            builder.AddMarkupContent(16, "<p>\n            Deleting a signature means that it disappears forever. You probably want this for test signatures, but you probably\n            <strong>do not</strong> want this for signatures which are just no longer current.\n        </p>\n        ");
            builder.AddMarkupContent(17, "<p>\n            When you delete a signature which has been included on any email already sent, that signature is gone. All emails\n            including that signature (even the past ones you've already sent) will no longer look the same, and there is no\n            way to put them back the way they were.\n        </p>\n        ");
            builder.OpenElement(18, "p");
            builder.AddMarkupContent(19, "\n            If you just need to create a new signature, e.g. because your position title has changed and it's not appropriate to\n            update all your previous emails to say &quot;Partner&quot; when your previous title was &quot;Senior Associate&quot; then\n            we recommend ");
            builder.OpenElement(20, "a");
            // The link sends the user to the create page for the same person, as the alternative
            // to deleting.
            builder.AddAttribute(21, "href", new CreateRoute(PersonId).RelativeUri);
            builder.AddContent(22, "creating a new signature");
            builder.CloseElement();
            builder.AddMarkupContent(23, " and leaving this one intact.\n        ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\n\n    ");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "mb-3");
            builder.OpenElement(27, "label");
            builder.AddAttribute(28, "for", "confirmationText");
            builder.AddAttribute(29, "class", "form-label");
            builder.AddContent(30, "If you wish to continue, please type ");
            builder.OpenElement(31, "strong");
            // The slug is shown inside strong so the user knows exactly what to type.
            builder.AddContent(32, ConfirmationText);
            builder.CloseElement();
            builder.AddContent(33, " into the confirmation field below.");
            builder.CloseElement();
            builder.AddMarkupContent(34, "\n        ");
            builder.OpenElement(35, "input");
            builder.AddAttribute(36, "id", "confirmationText");
            builder.AddAttribute(37, "type", "text");
            builder.AddAttribute(38, "autocorrect", "off");
            builder.AddAttribute(39, "autocapitalize", "none");
            builder.AddAttribute(40, "class", "form-control");
            // These attributes bind the input by hand. The value attribute is rendered from the
            // model, and oninput writes each keystroke back, so CanSubmit is re-evaluated while
            // the user types rather than on blur.
            builder.AddAttribute(41, "value", BindConverter.FormatValue(FormModel.ConfirmationText));
            builder.AddAttribute(42, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => FormModel.ConfirmationText = value, FormModel.ConfirmationText));
            // This marks value as an attribute the browser changes itself, so the renderer keeps
            // its copy in step with the typed text.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(43, "\n\n    ");

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "mb-3");
            builder.OpenElement(46, "button");
            builder.AddAttribute(47, "type", "submit");
            builder.AddAttribute(48, "class", "btn btn-lg btn-danger");
            // The disabled attribute is driven by CanSubmit, which is recomputed on every render.
            builder.AddAttribute(49, "disabled", !CanSubmit);
            builder.AddContent(50, "I understand the consequences. Delete this signature");
            builder.CloseElement();
            builder.CloseElement();
        }

        public class DeleteSignatureFormModel
        {
            /// <summary>
            /// Required makes an empty or missing confirmation a validation failure.
            /// </summary>
            [Required] public string ConfirmationText { get; set; } = null!;
        }
    }
}
