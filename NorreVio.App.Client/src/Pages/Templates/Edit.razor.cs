/*
 * Edits one custom template owned by the customer or their personal organization. Each time
 * parameters are set, the page finds the template by id in the store's personal and organization
 * lists and loads a serializer clone into the edit model. Submitting sends an update command built
 * from that clone, then navigates to the in-app RedirectUrl or the dashboard. Store change events
 * for this template reload the clone, which replaces any unsaved edits.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.Common;
using NorreVio.Common.Routes;
using NorreVio.Common.Routes.Client.Pages;
using NorreVio.Common.Serialization;

namespace NorreVio.App.Client.Pages.Templates;

[Route("customers/{customerId:guid}/templates/{templateId:guid}/edit")]
[Authorize]
public partial class Edit : SafeComponentBase
{
    [Inject] protected IApiClient ApiClient { get; set; } = default!;
    [Inject] protected NavigationManager NavigationManager { get; set; } = default!;
    [Inject] protected ApiClientSerializer Serializer { get; set; } = default!;
    [Inject] protected PersonStateStore PersonStateStore { get; set; } = default!;
    [Inject] protected OrganizationsStateStore OrganizationsStateStore { get; set; } = default!;

    [Inject] protected TemplatesStateStore TemplatesStateStore { get; set; } = default!;

    private PersonReadDto? Person { get =>
        PersonStateStore.Person(CustomerId);
    }

    private OrganizationReadDto? Organization { get =>
        OrganizationsStateStore.Organization(CustomerId);
    }

    private IReadOnlyCollection<CustomTemplateDto> PersonalTemplates =>
        TemplatesStateStore.ForPerson(CustomerId);

    private IReadOnlyCollection<CustomTemplateDto> OrganizationTemplates =>
        TemplatesStateStore.ForOrganization(CustomerId);

    /// <summary>
    /// The copy the form edits and the submit sends; it stays null until a matching template is
    /// loaded.
    /// </summary>
    private CustomTemplateDto? _editableClone;

    [Parameter, Required, NotDefault] public Guid CustomerId { get; set; }
    [Parameter, Required, NotDefault] public Guid TemplateId { get; set; }

    [Required]
    public CustomTemplateEditModel Model { get; private set; } = null!;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The handler is removed when the component is disposed, so the store stops calling into a
        // page that is gone.
        DoNowThen.UndoOnDispose(
            () => TemplatesStateStore.CustomTemplateChanged += OnAnyCustomTemplateEvent,
            () => TemplatesStateStore.CustomTemplateChanged -= OnAnyCustomTemplateEvent);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // SingleOrDefault throws if two distinct entries across both lists share the id.
        var match = PersonalTemplates
            .Union(OrganizationTemplates)
            .SingleOrDefault(t => t.Id == TemplateId);

        // With no match, Model keeps its previous value, which is null on first render, until a
        // change event supplies the template.
        if (match == null) return;

        Load(match);
    }

    private void Load(CustomTemplateDto template)
    {
        // Cloning keeps form edits off the instance that the store shares with other pages.
        _editableClone = Serializer.Clone(template);
        Model = new CustomTemplateEditModel(_editableClone);
    }

    private async Task HandleValidSubmit()
    {
        var request = new UpdateCustomTemplateCommandV1 (_editableClone!);
        await ApiClient.Do(request);

        var returnUri = NavigationManager.WithinApp(NavigationManager.TryGetQueryParameter<Uri>("RedirectUrl"))
            ?? new DashboardRoute().RelativeUri;
        NavigationManager.NavigateTo(returnUri);
    }

    private void OnAnyCustomTemplateEvent(CustomTemplateDto template)
    {
        // Templates owned by anyone other than the customer or their personal organization are
        // ignored.
        if (template.OwnerId != CustomerId && template.OwnerId != Person?.PersonalOrganizationId) return;

        if (template.Id == TemplateId)
            Load(template);

        // This re-renders for any template of these owners, not only the one being edited.
        StateHasChanged();
    }
}
