/*
 * Blazor page for editing an organization's details. Each time parameters are set, it copies the
 * provider's organization through the serializer and wraps the copy in an OrganizationEditModel,
 * so form edits touch only the copy until it is submitted. It also lists the organization's
 * administrators by joining memberships from OrganizationsStateStore with persons from
 * PersonStateStore. Submitting sends the edited copy as an update command, then navigates to the
 * organization's list route in tile view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages.Organizations;
using NorreVio.Common.Routes.Client.Pages.Organizations.Members;
using NorreVio.Common.Serialization;

namespace NorreVio.App.Client.Pages.Organizations;

[Route("organizations/{organizationId:guid}/edit")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public partial class Edit : SafeComponentBase
{
    /// <summary>
    /// Working copy that the edit model wraps and the update command sends. It is replaced on each
    /// OnParametersSet, which drops unsaved edits.
    /// </summary>
    private OrganizationReadDto _editableClone;

    [Inject]
    protected IApiClient ApiClient { get; set; }

    [Inject]
    protected OrganizationProvider OrganizationProvider { get; set; }

    [Inject]
    protected NavigationManager NavigationManager { get; set; }

    [Inject]
    protected ApiClientSerializer Serializer { get; set; }

    [Inject]
    protected OrganizationsStateStore OrganizationsStateStore { get; set; }

    [Inject]
    protected PersonStateStore PersonStateStore { get; set; }

    [Parameter]
    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    [Required]
    public OrganizationReadDto Organization => OrganizationProvider.Value;

    /// <summary>
    /// Recomputed on every read by keeping only Administrator memberships and mapping each person
    /// id through PersonStateStore.
    /// </summary>
    [Required]
    public IReadOnlyCollection<PersonReadDto> Administrators => OrganizationsStateStore
        .MembershipsFor(OrganizationId)
        .Where(om => om.Role == OrganizationMembershipRole.Administrator)
        .Select(om => PersonStateStore.Person(om.PersonId))
        .ToArray();

    [Required]
    public OrganizationEditModel Model { get; private set; }

    private Busy Busy { get; } = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        DoNowThen.UndoOnDispose(
            () => { OrganizationProvider.ValueChanged += OnOrganizationChanged; },
            () => { OrganizationProvider.ValueChanged -= OnOrganizationChanged; }
        );
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        _editableClone = Serializer.Clone(Organization);

        Model = new OrganizationEditModel(_editableClone);
    }

    private async Task HandleValidSubmit()
    {
        using var _ = Busy.Start("Updating organization...");

        var command = new UpdateOrganizationCommandV1(_editableClone);
        // If this throws, the navigation below is skipped and the exception leaves the method.
        await ApiClient.Do<UpdateOrganizationCommandV1, UpdateOrganizationResponseV1>(command, default);

        NavigationManager.NavigateTo(new ListRoute(OrganizationId, ListRoute.ViewModes.Tile).RelativeUri.ToString());
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        // Only re-renders. The working copy is not refreshed here, so the form keeps the clone
        // taken at the last OnParametersSet.
        StateHasChanged();
    }
}
