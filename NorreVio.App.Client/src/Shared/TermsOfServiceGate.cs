/*
 * Sends the person to the accept-terms page whenever the gate logic asks for it. The check runs
 * when parameters are set, on every navigation and whenever the logged-in person changes. Both
 * event subscriptions are made at initialization through DoNowThen.UndoOnDispose, which also
 * receives the matching unsubscribe. The redirect carries the current page's path, so the person
 * can be returned there.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Infrastructure.TermsOfService;
using NorreVio.App.Client.Pages;
using NorreVio.Common.Routes.Client.Pages.Account;

namespace NorreVio.App.Client.Shared;

public class TermsOfServiceGate : SafeComponentBase
{
    [Inject]
    LoggedInPersonStateStore LoggedInPersonStateStore { get; set; }

    [Inject]
    NavigationManager NavigationManager { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Without the undo, the navigation service would keep a reference to this component and
        // keep calling it after disposal.
        DoNowThen.UndoOnDispose(
            () => this.NavigationManager.LocationChanged += this.OnLocationChanged,
            () => this.NavigationManager.LocationChanged -= this.OnLocationChanged);

        DoNowThen.UndoOnDispose(
            () => this.LoggedInPersonStateStore.LoggedInPersonChanged += this.OnLoggedInPersonChanged,
            () => this.LoggedInPersonStateStore.LoggedInPersonChanged -= this.OnLoggedInPersonChanged);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        RedirectIfTermsNotAccepted();
    }

    void OnLocationChanged(object sender, LocationChangedEventArgs e)
    {
        RedirectIfTermsNotAccepted();
    }

    void OnLoggedInPersonChanged(Api.Contracts.Person.PersonReadDto person)
    {
        RedirectIfTermsNotAccepted();
    }

    void RedirectIfTermsNotAccepted()
    {
        var person = this.LoggedInPersonStateStore.LoggedInPerson;

        var currentPagePath = this.NavigationManager.ToBaseRelativePath(this.NavigationManager.Uri);

        if (!TermsOfServiceGateLogic.ShouldRedirectToAcceptTerms(person, currentPagePath))
        {
            return;
        }

        // A leading slash makes the URL root-relative, because the base-relative path has none;
        // for example, "plans/1" becomes "/plans/1".
        var currentRelativeLocation = new Uri("/" + currentPagePath, UriKind.Relative);

        this.NavigationManager.NavigateTo(new AcceptTermsOfServiceRoute
        {
            RedirectUrl = currentRelativeLocation
        });
    }
}
