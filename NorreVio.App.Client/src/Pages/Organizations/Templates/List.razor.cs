/*
 * Page listing an organisation's custom templates by name, deciding for each one whether the
 * logged-in person may change it. The list, the organisation and the person all come from stores
 * or providers and are read afresh on every render rather than copied into fields. At
 * initialisation the page subscribes to three events, each of which requests a re-render through
 * InvokeAsync. Each time parameters are set it asks TemplatesStateStore to load the organisation's
 * templates, so the list fills in once the store raises its events.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Shared;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.Routes.Client.Pages.Organizations.Templates;
using NorreVio.Common.Routes.Client.Pages.Organizations.OrganizationTemplate;
using NorreVio.Common.Routes.Client.Pages.Templates;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Organizations.Templates;

[Route("organizations/{organizationId:guid}/templates")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public partial class List : SafeComponentBase
{
    [Inject]
    protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = null!;

    [Inject]
    protected TemplatesStateStore TemplatesStateStore { get; set; } = null!;

    [Inject]
    protected OrganizationProvider OrganizationProvider { get; set; } = null!;

    [Inject]
    protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;

    [Parameter]
    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    [Required]
    public OrganizationReadDto Organization => OrganizationProvider.Value;

    [Required]
    public PersonReadDto Person => LoggedInPersonStateStore.LoggedInPerson;

    /// <summary>
    /// Rebuilt and sorted on every access, so each render reflects the store's current contents
    /// ordered by Name; an organisation with no templates gives an empty array.
    /// </summary>
    private IReadOnlyCollection<CustomTemplateDto> OrganizationTemplates =>
        TemplatesStateStore.ForOrganization(OrganizationId)
            .OrderBy(t => t.Name)
            .ToArray();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each subscription is paired with its removal on dispose, so no handler stays attached
        // after the page is gone.
        DoNowThen.UndoOnDispose(
            () => OrganizationProvider.ValueChanged += OnOrganizationChanged,
            () => OrganizationProvider.ValueChanged -= OnOrganizationChanged);

        DoNowThen.UndoOnDispose(
            () => TemplatesStateStore.CustomTemplateChanged += OnAnyCustomTemplateEvent,
            () => TemplatesStateStore.CustomTemplateChanged -= OnAnyCustomTemplateEvent);

        DoNowThen.UndoOnDispose(
            () => TemplatesStateStore.StateHasChanged += OnTemplateStateStoreChanged,
            () => TemplatesStateStore.StateHasChanged -= OnTemplateStateStoreChanged);
    }

    /// <summary>
    /// Only custom templates can be edited or deleted, so stock templates always return false. The
    /// template's owner qualifies, and so does this person when their membership of this
    /// organisation gives them the Administrator role.
    /// </summary>
    private bool CanModify(TemplateDto template)
    {
        if (template is CustomTemplateDto custom)
        {
            if (custom.OwnerId == Person.PersonId)
            {
                return true;
            }

            // A membership must match both this organisation and this person. For example, someone
            // who is Administrator in another organisation but holds a lower role here gets false.
            if (OrganizationsStateStore.Memberships
                .Where(m => m.OrganizationId == OrganizationId && m.PersonId == Person.PersonId)
                .Where(m => m.Role == OrganizationMembershipRole.Administrator)
                .Any())
            {
                return true;
            }
        }

        return false;
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        // InvokeAsync runs StateHasChanged on the renderer's context, so the re-render is
        // requested from there even when the event is raised elsewhere.
        InvokeAsync(StateHasChanged);
    }

    private void OnAnyCustomTemplateEvent(CustomTemplateDto template)
    {
        // Only templates whose OwnerId equals this page's OrganizationId trigger a re-render;
        // events for any other owner are dropped.
        if (template.OwnerId != OrganizationId)
        {
            return;
        }

        InvokeAsync(StateHasChanged);
    }

    private void OnTemplateStateStoreChanged()
    {
        InvokeAsync(StateHasChanged);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // This runs on every parameter set, so moving to another organisation id loads that
        // organisation's templates as well.
        TemplatesStateStore.BumpOrganization(OrganizationId);
    }
}
