/*
 * Confirms and deletes a custom template for the customer in the route, sending another template's
 * id as the fallback with the delete command. The template is looked up among the personal and
 * organization templates that TemplatesStateStore holds for CustomerId. The form model and edit
 * context are built in OnParametersSet once the template is found. Person and custom template
 * events from the stores re-render the page only when they concern this customer or template. A
 * successful submit navigates to an in-app redirect or to the dashboard.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Extensions;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Services;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Services.Templates;
using NorreVio.App.Client.Shared;
using NorreVio.Common;
using NorreVio.Common.Routes;
using NorreVio.Common.Routes.Client.Pages;

namespace NorreVio.App.Client.Pages.Templates;

[Route("customers/{customerId:guid}/templates/{templateId:guid}/delete")]
[Authorize]
public partial class Delete : SafeComponentBase
{
    /// <summary>
    /// Both are unset until OnParametersSet finds the template, and both are cleared again after a
    /// successful delete.
    /// </summary>
    private EditContext? _editContext;
    private DeleteTemplateFormModel _formModel = null!;

    [Inject] protected IApiClient ApiClient { get; set; } = default!;
    [Inject] protected NavigationManager NavigationManager { get; set; } = default!;
    [Inject] protected TemplatesStateStore TemplatesStateStore { get; set; } = default!;
    [Inject] protected DummySignatureFieldsProvider DummySignatureFieldsProvider { get; set; } = default!;
    [Inject] protected PersonStateStore PersonStateStore { get; set; } = default!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = default!;

    private DummySignatureFields DummySignatureFields => DummySignatureFieldsProvider.Value;

    [Parameter] [Required, NotDefault] public Guid CustomerId { get; set; }
    [Parameter] [Required, NotDefault] public Guid TemplateId { get; set; }

    /// <summary>
    /// The same CustomerId is used to query both personal and organization templates;
    /// SingleOrDefault throws if more than one match for TemplateId remains after Union.
    /// </summary>
    [Required]
    public CustomTemplateDto? Template { get =>
        PersonalTemplates.Union(OrganizationTemplates)
            .SingleOrDefault(t => t.Id == TemplateId);
    }

    /// <summary>
    /// Null while the template is not loaded; otherwise the user must type this slug of the
    /// template's name.
    /// </summary>
    protected string? RequiredConfirmationText => Template?.Name.ToSlug();

    /// <summary>
    /// With no edit context yet, Validate is not called and the result is false; afterwards the
    /// typed text must also equal the slug exactly.
    /// </summary>
    protected bool CanSubmit =>
        _editContext?.Validate() == true
        && _formModel.ConfirmationText == RequiredConfirmationText;

    private IReadOnlyCollection<CustomTemplateDto> PersonalTemplates =>
        TemplatesStateStore.ForPerson(CustomerId);

    private IReadOnlyCollection<CustomTemplateDto> OrganizationTemplates =>
        TemplatesStateStore.ForOrganization(CustomerId);

    private IReadOnlyCollection<CustomTemplateDto> FallbackPersonalTemplates =>
        PersonalTemplates.Excluding(TemplateId);

    private IReadOnlyCollection<CustomTemplateDto> FallbackOrganizationTemplates =>
        OrganizationTemplates.Excluding(TemplateId);

    private IReadOnlyCollection<StockTemplateDto> StockTemplates =>
        TemplatesStateStore.StockTemplates;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        DoNowThen.UndoOnDispose(
            () => PersonStateStore.PersonChanged += OnPersonChanged,
            () => PersonStateStore.PersonChanged -= OnPersonChanged);
        DoNowThen.UndoOnDispose(
            () => TemplatesStateStore.CustomTemplateChanged += OnCustomTemplateChanged,
            () => TemplatesStateStore.CustomTemplateChanged -= OnCustomTemplateChanged);
    }

    /// <summary>
    /// Events for other people are ignored.
    /// </summary>
    private void OnPersonChanged(PersonReadDto person)
    {
        if (person.PersonId != CustomerId) return;
        StateHasChanged();
    }

    private void OnCustomTemplateChanged(CustomTemplateDto template)
    {
        if (template.Id != TemplateId) return;
        StateHasChanged();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Without the template, no form model or edit context is created.
        if (Template == null) return;

        // A new model on every parameter set discards any confirmation text already typed.
        _formModel = new DeleteTemplateFormModel();
        // The fallback is the first template other than this one, taken from the personal, then
        // organization, then stock templates, since Union keeps first occurrences in order. With
        // personal [this, A] and organization [B], A is chosen.
        var fallback = Enumerable.Empty<TemplateDto>()
            .Union(PersonalTemplates)
            .Union(OrganizationTemplates)
            .Union(StockTemplates)
            .FirstOrDefault(t => t.Id != TemplateId);
        // Guid.Empty when no other template exists.
        _formModel.FallbackTemplateId = fallback?.Id ?? Guid.Empty;

        _editContext = new EditContext(_formModel);
    }

    private async Task HandleValidSubmit()
    {
        try
        {
            var request = new DeleteCustomTemplateCommandV1 (CustomerId, TemplateId, _formModel.FallbackTemplateId);
            await ApiClient.Do(request);
            _editContext = null;
            _formModel = null!;
            // The query-string target is followed only when WithinApp places it inside the app;
            // otherwise the dashboard is used.
            var returnUri = NavigationManager.WithinApp(NavigationManager.TryGetQueryParameter<Uri>("RedirectUrl"))
                ?? new DashboardRoute().RelativeUri;
            NavigationManager.NavigateTo(returnUri);
        }
        catch (Exception ex)
        {
            // Every exception, not only user errors, becomes an error alert, and the user stays on
            // the page.
            AlertCollection.Notify(Severity.Error, ex.Message);
        }
    }

    public class DeleteTemplateFormModel
    {
        /// <summary>
        /// Sent with the delete command as the fallback for the deleted template.
        /// </summary>
        [Required, NotDefault]
        public Guid FallbackTemplateId { get; set; }

        [Required]
        public string ConfirmationText { get; set; } = null!;
    }
}
