/*
 * Page for creating a person's signature. It fills one edit model from the loaded person and a
 * template, hands that model to SignatureEditor, and on a valid submit sends a create command and
 * goes to the signature list. The prefill runs in OnParametersSet. It runs again through
 * OnPersonChanged when the person or the templates arrive later. If neither a person template nor
 * a stock template is loaded yet, the form stays empty until one of those events fires.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Extensions;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.Routes.Client.Pages.Signatures;
using NorreVio.Common.SignatureFields;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Signatures
{
    [Authorize]
    [Route("/person/{personId:guid}/signatures/create")]
    public class Create : SafeComponentBase
    {
        [Inject] protected IApiClient ApiClient { get; set; } = null!;
        [Inject] protected NavigationManager NavigationManager { get; set; } = null!;
        [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;
        [Inject] protected TemplatesStateStore TemplatesStateStore { get; set; } = null!;
        [Inject] protected PersonProvider PersonProvider { get; set; } = null!;

        [Parameter, Required, NotDefault] public Guid PersonId { get; set; }

        [Required] public PersonReadDto Person => PersonProvider.Value;

        /// <summary>
        /// Activator with nonPublic set to true builds the DTO through a non-public parameterless
        /// constructor. The field is readonly and the prefill only changes its members, so
        /// SignatureEditor keeps working on the same object across re-renders.
        /// </summary>
        private readonly SignatureUpdateDto _editModel = (SignatureUpdateDto)Activator.CreateInstance(typeof(SignatureUpdateDto), true)!;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Each subscription is paired with the matching removal, so the store and provider
            // handlers are detached together with the component.
            DoNowThen.UndoOnDispose(
                () => PersonProvider.ValueChanged += OnPersonChanged,
                () => PersonProvider.ValueChanged -= OnPersonChanged
            );
            DoNowThen.UndoOnDispose(
                () => TemplatesStateStore.StateHasChanged += OnTemplatesChanged,
                () => TemplatesStateStore.StateHasChanged -= OnTemplatesChanged
            );
        }

        /// <summary>
        /// A person who arrives after the parameters were set prefills the form then; a later change
        /// of the same person only re-renders, keeping what was typed.
        /// </summary>
        private void OnPersonChanged(PersonReadDto person)
        {
            // A null person and a change to the person already prefilled both only re-render.
            // Re-running the prefill here would overwrite what the user has typed.
            if (person is not null && person.PersonId != _editModel.PersonId)
                OnParametersSet();
            else
                StateHasChanged();
        }

        /// <summary>
        /// Stock templates that arrive after the person prefill the form then, as the person does.
        /// </summary>
        private void OnTemplatesChanged() => InvokeAsync(() => OnPersonChanged(Person));

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // When the guard fails, the model is left untouched; a later person or template event
            // can still prefill it.
            if (!this.IsSafeToRender())
                return;

            // First throws if the person has no email addresses, so a loaded person is expected to
            // have at least one.
            var emailAddress = Person.EmailAddresses.First();
            // Uses the person's first template, falling back to the first stock template; with
            // neither loaded yet the form waits, and OnTemplatesChanged prefills it when they arrive.
            var templateId = TemplatesStateStore.ForPerson(PersonId)?.FirstOrDefault()?.Id ?? TemplatesStateStore.StockTemplates.FirstOrDefault()?.Id;
            // A null id means nothing was written to the model, and the page renders the empty
            // editor.
            if (templateId is null)
                return;

            _editModel.PersonId = Person.PersonId;
            _editModel.EmailAddressId = emailAddress.Id;
            _editModel.TemplateId = templateId.Value;
            // A new id is generated on every prefill, so prefilling for a different person also
            // replaces the id.
            _editModel.Id = Guid.NewGuid();
            // This slug is only a placeholder; HandleValidSubmit overwrites it from Name before
            // sending.
            _editModel.Slug = Guid.NewGuid().ToString();
            // Every built-in field is reset to empty first, so no value from an earlier prefill is
            // left behind. The lines below then fill the fields known from the person.
            foreach (var f in FieldMetadata.BuiltInFields)
                _editModel.Fields[f.Name] = String.Empty;
            _editModel.Fields["GivenName"] = Person.GivenName;
            _editModel.Fields["FamilyName"] = Person.FamilyName;
            _editModel.Fields["EmailAddress"] = emailAddress.Address;
            _editModel.Fields["PhoneNumber"] = Person.PhoneNumber;
            // The profile picture URL wins. Without one, the logo falls back to the GravatarUrl of
            // the first email address, called with 240.
            _editModel.Fields["LogoUrl"] =
                Person.ProfilePictureUrl?.ToString() ?? emailAddress.Address.GravatarUrl(240).ToString();

            StateHasChanged();
        }

        private async Task HandleValidSubmit()
        {
            try
            {
                // The slug comes from the name the user entered, so it follows that name rather
                // than the random value set during prefill.
                _editModel.Slug = _editModel.Name.ToSlug();
                var command = new CreateSignatureCommandV1(_editModel);
                await ApiClient.Do(command);

                // Navigation happens only after the command completes without throwing.
                NavigationManager.NavigateTo(new ListRoute(Person.PersonId).RelativeUri.ToString());
            }
            catch (UserErrorApiClientException ex)
            {
                // A user-facing API error becomes an error alert, and the page stays with the form
                // as it was typed. Other exception types are not caught here.
                AlertCollection.Notify(Severity.Error, ex.Message);
            }
        }

        /// <summary>
        /// The sequence numbers are fixed constants so the renderer can match elements between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageHeader>(0);
            builder.AddComponentParameter(1, "Value", "Create a signature");
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n\n");

            builder.OpenComponent<SignatureEditor>(3);
            builder.AddComponentParameter(4, "EditModel", _editModel);
            builder.AddComponentParameter(5, "OnValidSubmit", EventCallback.Factory.Create<SignatureUpdateDto>(this, HandleValidSubmit));
            builder.AddComponentParameter(6, "SubmitButtonText", "Create signature");
            builder.CloseComponent();
        }
    }
}
