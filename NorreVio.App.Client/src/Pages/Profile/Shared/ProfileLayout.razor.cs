/*
 * Lays out the profile section as a tab strip of links to the profile pages, followed by the
 * routed page body. It shows the logged-in person and a badge with the number of pending
 * invitations. It stays current by subscribing to the person and invitations stores during
 * initialisation and unsubscribing when disposed. Each tab is a NavLink, so the tab matching the
 * current location gets its active styling.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using NorreVio.Api.Contracts.Person;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages.Profile;

namespace NorreVio.App.Client.Pages.Profile.Shared;

[Layout(typeof(MainLayout))]
public class ProfileLayout : SafeLayoutComponentBase
{
    [Inject]
    protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = null!;
    [Inject]
    protected InvitationsStateStore InvitationsStateStore { get; set; } = null!;
    
    [Required]
    public PersonReadDto Person => LoggedInPersonStateStore.LoggedInPerson;

    /// <summary>
    /// This is read again on every render; the layout re-renders when the invitations store changes.
    /// </summary>
    private int PendingInvitationCount
    {
        get => InvitationsStateStore.PendingInvitations.Count;
    }
    
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each pair subscribes now and registers the matching unsubscription for disposal, so the
        // stores stop calling a disposed layout.
        DoNowThen
            .UndoOnDispose(
                () => LoggedInPersonStateStore.LoggedInPersonChanged += OnLoggedInPersonChanged,
                () => LoggedInPersonStateStore.LoggedInPersonChanged -= OnLoggedInPersonChanged);
        DoNowThen
            .UndoOnDispose(
                () => InvitationsStateStore.StateHasChanged += OnInvitationsChanged,
                () => InvitationsStateStore.StateHasChanged -= OnInvitationsChanged);
    }

    /// <summary>
    /// Goes through InvokeAsync so the re-render runs on the renderer's dispatcher even when the
    /// store raises the event from outside it.
    /// </summary>
    private void OnInvitationsChanged() => InvokeAsync(StateHasChanged);
    
    private void OnLoggedInPersonChanged(PersonReadDto person)
    {
        // Re-renders so anything bound to Person shows the updated person.
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that rise through the method, so the renderer can
        // match frames between renders; when the badge is absent its numbers 25 to 27 are simply
        // skipped.
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", "nav nav-tabs mb-3");

        builder.OpenElement(2, "li");
        builder.AddAttribute(3, "class", "nav-item");
        builder.OpenComponent<NavLink>(4);
        builder.AddComponentParameter(5, "class", "nav-link");
        builder.AddComponentParameter(6, "href", new DetailsRoute().RelativeUri);
        builder.AddComponentParameter(7, "ChildContent", new RenderFragment(content => content.AddContent(8, "Details")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(9, "\n\n    ");

        builder.OpenElement(10, "li");
        builder.AddAttribute(11, "class", "nav-item");
        builder.OpenComponent<NavLink>(12);
        builder.AddComponentParameter(13, "class", "nav-link");
        builder.AddComponentParameter(14, "href", new EmailAddressesRoute().RelativeUri);
        builder.AddComponentParameter(15, "ChildContent", new RenderFragment(content => content.AddContent(16, "Email addresses")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n\n    ");

        builder.OpenElement(18, "li");
        builder.AddAttribute(19, "class", "nav-item");
        builder.OpenComponent<NavLink>(20);
        builder.AddComponentParameter(21, "class", "nav-link");
        builder.AddComponentParameter(22, "href", new InvitationsRoute().RelativeUri);
        // This fragment is rebuilt on each render of the layout, so the invitation count is read
        // fresh every time.
        builder.AddComponentParameter(23, "ChildContent", new RenderFragment(content =>
        {
            content.AddMarkupContent(24, "\n            Pending invitations\n");
            // The badge appears only for a positive count; with zero, the tab shows its label
            // alone.
            if (PendingInvitationCount > 0)
            {
                content.OpenElement(25, "span");
                content.AddAttribute(26, "class", "badge rounded-pill bg-info");
                content.AddContent(27, PendingInvitationCount);
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(28, "\n\n    ");

        builder.OpenElement(29, "li");
        builder.AddAttribute(30, "class", "nav-item");
        builder.OpenComponent<NavLink>(31);
        builder.AddComponentParameter(32, "class", "nav-link");
        builder.AddComponentParameter(33, "href", new EmailPreferencesRoute().RelativeUri);
        builder.AddComponentParameter(34, "ChildContent", new RenderFragment(content => content.AddContent(35, "Email preferences")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(36, "\n\n    ");

        builder.OpenElement(37, "li");
        builder.AddAttribute(38, "class", "nav-item");
        builder.OpenComponent<NavLink>(39);
        builder.AddComponentParameter(40, "class", "nav-link");
        builder.AddComponentParameter(41, "href", new ConsolidateRoute().RelativeUri);
        builder.AddComponentParameter(42, "ChildContent", new RenderFragment(content => content.AddContent(43, "Merge accounts")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(44, "\n\n    ");

        builder.OpenElement(45, "li");
        builder.AddAttribute(46, "class", "nav-item");
        builder.OpenComponent<NavLink>(47);
        builder.AddComponentParameter(48, "class", "nav-link");
        builder.AddComponentParameter(49, "href", new DeleteRoute().RelativeUri);
        builder.AddComponentParameter(50, "ChildContent", new RenderFragment(content => content.AddContent(51, "Delete account")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(52, "\n\n");
        // Body is the routed page content, placed below the tabs.
        builder.AddContent(53, Body);
    }
}
