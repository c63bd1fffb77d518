/*
 * Shows an organisation's standing from two sources: the organisation itself, read from the
 * injected OrganizationProvider, and its standing value, read from OrganizationsStateStore by
 * route id. OnInitialized subscribes to change events on both sources, and each handler only
 * triggers a re-render. Each parameter set asks the store about the current organisation's
 * standing.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Shared;

namespace NorreVio.App.Client.Pages.Organizations.Subscriptions;

[Route("/organizations/{organizationId:guid}/standing")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public partial class Standing : SafeComponentBase
{
    [Inject] protected OrganizationProvider OrganizationProvider { get; set; } = default!;

    [Inject] private ClientAppSettings ClientAppSettings { get; set; } = default!;

    [Inject] protected OrganizationsStateStore OrganizationsStateStore { get; set; } = default!;

    [Parameter]
    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    /// <summary>
    /// Re-read from the provider on every access, so a render after ValueChanged picks up the new
    /// organisation without storing a copy.
    /// </summary>
    [Required] public OrganizationReadDto Organization => OrganizationProvider.Value;

    /// <summary>
    /// Looked up afresh on each render and nullable, so markup must handle an id the store has no
    /// standing for.
    /// </summary>
    private decimal? StandingValue => OrganizationsStateStore.StandingFor(OrganizationId);

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each subscription is paired with its removal so the handlers stop being attached once
        // the component is disposed.
        DoNowThen.UndoOnDispose(
            () => { OrganizationProvider.ValueChanged += OnOrganizationChanged; },
            () => { OrganizationProvider.ValueChanged -= OnOrganizationChanged; }
        );

        DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.OrganizationStandingChanged += OnOrganizationStandingChanged,
            () => OrganizationsStateStore.OrganizationStandingChanged -= OnOrganizationStandingChanged
        );
    }

    /// <summary>
    /// Runs on every parameter change, including navigation to another organisation, so the store
    /// is asked for that organisation's standing too.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        OrganizationsStateStore.BumpStandings(OrganizationId);
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        // The argument is unused because Organization already reads the provider's current value.
        StateHasChanged();
    }

    /// <summary>
    /// Re-renders when this organisation's standing arrives; the event fires for every organisation.
    /// </summary>
    private void OnOrganizationStandingChanged(Guid organizationId, PlanUsageDto planUsage, decimal standing)
    {
        if (organizationId != OrganizationId) return;
        StateHasChanged();
    }
}
