/*
 * Page for editing an existing signature. TryCreateModel finds the signature in
 * SignatureStateStore by person id and signature id and returns the serializer's Clone of it as
 * the model. SignatureEditor edits that model. A valid submit sends an update command and
 * navigates to the redirect URL from the query string, or to the dashboard.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages;
using NorreVio.Common.Serialization;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Signatures
{
    [Authorize]
    [Route("person/{personId:guid}/signatures/{signatureId:guid}/edit")]
    public class Edit : ComponentWithModel<SignatureUpdateDto>
    {
        [Inject] protected SignatureStateStore SignatureStateStore { get; set; } = null!;
        [Inject] protected TemplatesStateStore TemplatesStateStore { get; set; } = null!;
        [Inject] protected IApiClient ApiClient { get; set; } = null!;
        [Inject] protected NavigationManager NavigationManager { get; set; } = null!;
        [Inject] protected ApiClientSerializer Serializer { get; set; } = null!;

        [Parameter, Required, NotDefault] public Guid PersonId { get; set; }
        [Parameter, Required, NotDefault] public Guid SignatureId { get; set; }
        /// <summary>
        /// This is not a component parameter. HandleValidSubmit reads it from the query string by
        /// its name.
        /// </summary>
        [Optional] public Uri? RedirectUrl { get; set; }

        protected override SignatureUpdateDto? TryCreateModel()
        {
            // SingleOrDefault returns null when there is no match and throws if more than one
            // signature has the same person and id.
            var signature = SignatureStateStore.Signatures
                .Where(s => s.PersonId == PersonId)
                .Where(s => s.Id == SignatureId)
                .SingleOrDefault();
            if (signature == null)
                return null;

            return Serializer.Clone(signature);
        }

        private async Task HandleValidSubmit()
        {
            var command = new UpdateSignatureCommandV1(Model);
            await ApiClient.Do(command);

            // The query value is passed through WithinApp. A null result, from a missing parameter
            // or from WithinApp, falls back to the dashboard route.
            var redirectUrl = NavigationManager.WithinApp(NavigationManager.TryGetQueryParameter<Uri>(nameof(RedirectUrl)))
                ?? new DashboardRoute().RelativeUri;

            NavigationManager.NavigateTo(redirectUrl);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageHeader>(0);
            builder.AddComponentParameter(1, "Value", "Edit signature");
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n\n");

            builder.OpenComponent<SignatureEditor>(3);
            builder.AddComponentParameter(4, "EditModel", Model);
            // The editor is told that this signature already exists, which Create doesn't pass.
            builder.AddComponentParameter(5, "IsExistingSignature", true);
            builder.AddComponentParameter(6, "OnValidSubmit", EventCallback.Factory.Create<SignatureUpdateDto>(this, HandleValidSubmit));
            builder.AddComponentParameter(7, "SubmitButtonText", "Save signature");
            builder.CloseComponent();
        }

    }
}
