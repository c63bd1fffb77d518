/*
 * Confirmation page that asks the server to apply one template to all of an organisation's
 * signatures, then goes back to the organisation's edit page. The template shown is not held
 * locally but read from TemplatesStateStore on each render. So the page subscribes to the store's
 * CustomTemplateChanged event and asks the store for the organisation's templates whenever
 * parameters arrive; a re-render follows when the event reports this page's template.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Services;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.Routes.Client.Pages.Organizations.OrganizationTemplate;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Organizations.Templates;

[Route("organizations/{organizationId:guid}/templates/{templateId:guid}/apply-to-all-signatures")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public partial class ApplyToAllSignatures : SafeComponentBase
{
    [Inject]
    protected IApiClient ApiClient { get; set; } = null!;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    protected IAlertCollection AlertCollection { get; set; } = null!;

    [Inject]
    protected DummySignatureFieldsProvider DummySignatureFieldsProvider { get; set; } = null!;

    [Inject]
    protected TemplatesStateStore TemplatesStateStore { get; set; } = null!;

    [Parameter]
    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    [Parameter]
    [Required]
    [NotDefault]
    public Guid TemplateId { get; set; }

    public DummySignatureFields DummySignatureFields => DummySignatureFieldsProvider.Value;

    [Required]
    public TemplateDto Template => TemplatesStateStore.Template(TemplateId);

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The handler is attached now and detached when the component is disposed, so the store
        // stops calling into the page once it is gone.
        DoNowThen.UndoOnDispose(
            () => TemplatesStateStore.CustomTemplateChanged += OnCustomTemplateChanged,
            () => TemplatesStateStore.CustomTemplateChanged -= OnCustomTemplateChanged);
    }

    /// <summary>
    /// Asks the store for the organisation's templates, so a custom template opened here directly
    /// arrives (through CustomTemplateChanged) to be previewed.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        TemplatesStateStore.BumpOrganization(OrganizationId);
    }

    private void OnCustomTemplateChanged(CustomTemplateDto template)
    {
        // Events for other templates are ignored; only a change to the template on show needs a
        // re-render.
        if (template.Id != TemplateId)
        {
            return;
        }

        StateHasChanged();
    }

    private async Task Confirm()
    {
        try
        {
            // If the command throws, the navigation below never runs and the user stays on this
            // page.
            await ApiClient.Do(new ApplyTemplateToAllSignaturesCommandV1(OrganizationId, TemplateId));

            NavigationManager.NavigateTo(new EditRoute(OrganizationId).RelativeUri.ToString());
        }
        catch (UserErrorApiClientException exception)
        {
            // Only user errors are caught and shown as an alert; any other exception propagates
            // out of Confirm.
            AlertCollection.Notify(Severity.Error, exception.Message);
        }
    }
}
