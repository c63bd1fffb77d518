/*
 * Keeps the signed-in person away from an organization's pages until its terms are accepted, by
 * re-checking on every parameter set and on changes to location, organization id, organization
 * data or memberships. Each trigger runs the same check, which reads the current organization, the
 * person's role in it and the current path. It leaves the redirect decision to
 * OrganizationTermsOfServiceGateLogic and renders no markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.App.Client.Infrastructure.TermsOfService;
using NorreVio.Common.Routes.Client.Pages.Organizations;

namespace NorreVio.App.Client.Shared;

/// <summary>
/// Send the logged-in person to organization terms of service acceptance until they have accepted the current agreement.
/// </summary>
public class OrganizationTermsOfServiceGate : SafeComponentBase
{
    [Inject]
    private LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = null!;

    [Inject]
    private OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;

    [Inject]
    private OrganizationIdProvider OrganizationIdProvider { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// Renders nothing; the component's only output is navigation.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each pair adds a handler and gives the matching removal, so the check also runs when
        // navigation or organization state changes elsewhere in the app, not only when this
        // component's parameters change.
        DoNowThen.UndoOnDispose(
            () => NavigationManager.LocationChanged += OnLocationChanged,
            () => NavigationManager.LocationChanged -= OnLocationChanged);

        DoNowThen.UndoOnDispose(
            () => OrganizationIdProvider.ValueChanged += OnOrganizationIdChanged,
            () => OrganizationIdProvider.ValueChanged -= OnOrganizationIdChanged);

        DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.OrganizationChanged += OnOrganizationChanged,
            () => OrganizationsStateStore.OrganizationChanged -= OnOrganizationChanged);

        DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.OrganizationMembershipChanged += OnOrganizationMembershipChanged,
            () => OrganizationsStateStore.OrganizationMembershipChanged -= OnOrganizationMembershipChanged);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Runs the check on first render and whenever the parent re-renders this component.
        RedirectIfOrganizationTermsNotAccepted();
    }

    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        RedirectIfOrganizationTermsNotAccepted();
    }

    private void OnOrganizationIdChanged(Guid organizationId)
    {
        RedirectIfOrganizationTermsNotAccepted();
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        RedirectIfOrganizationTermsNotAccepted();
    }

    private void OnOrganizationMembershipChanged(OrganizationMembershipDto membership)
    {
        RedirectIfOrganizationTermsNotAccepted();
    }

    private void RedirectIfOrganizationTermsNotAccepted()
    {
        var organizationId = OrganizationIdProvider.Value;
        var organization = OrganizationsStateStore.Organization(organizationId);
        var loggedInPersonId = LoggedInPersonStateStore.LoggedInPersonId;
        // Role is null when the person has no membership in the organization; SingleOrDefault
        // throws if the person appears in more than one membership for it.
        var loggedInPersonRole = OrganizationsStateStore.MembershipsFor(organizationId)
            .SingleOrDefault(m => m.PersonId == loggedInPersonId)?.Role;

        // ToBaseRelativePath returns the path without a leading slash, which the redirect URL
        // below adds back.
        var currentRelativeUrl = NavigationManager.ToBaseRelativePath(NavigationManager.Uri);

        if (!OrganizationTermsOfServiceGateLogic.ShouldRedirectToAcceptTerms(organizationId, organization,
                loggedInPersonRole, currentRelativeUrl))
            return;

        // Builds a root-relative URL of the page being left, e.g. "settings" becomes "/settings",
        // so the accept-terms route can carry it as RedirectUrl.
        var redirectUrl = new Uri($"/{currentRelativeUrl}", UriKind.Relative);

        NavigationManager.NavigateTo(new AcceptTermsOfServiceRoute(organizationId) { RedirectUrl = redirectUrl });
    }
}
