/*
 * Renders the site's top navigation bar as a hand-built render tree. It holds a brand link,
 * version and connection notices, a collapsible link list and an account dropdown whose contents
 * depend on whether the user is authorized. Most shown values are computed properties that read
 * the injected state stores on each render, so the header keeps no copy of store data.
 * OnInitialized hands each event subscription and its matching unsubscribe to
 * DoNowThen.UndoOnDispose, and the handlers re-render the header. The two collapse flags are the
 * only local state: clicks flip them and any navigation resets both to collapsed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.App.Client.Infrastructure.Authentication;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages;
using NorreVio.App.Client.Services;
using NorreVio.Common;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.Routes.Client.Pages;
using NorreVio.Common.Routes.App.Account;
using OrganizationCreateRoute = NorreVio.Common.Routes.Client.Pages.Organizations.CreateRoute;
using OrganizationMemberListRoute = NorreVio.Common.Routes.Client.Pages.Organizations.Members.ListRoute;
using ProfileDetailsRoute = NorreVio.Common.Routes.Client.Pages.Profile.DetailsRoute;
using SignatureListRoute = NorreVio.Common.Routes.Client.Pages.Signatures.ListRoute;

using PageTitle = NorreVio.App.Client.Services.PageTitle;

namespace NorreVio.App.Client.Shared;

public class Header : SafeComponentBase
{
    /// <summary>
    /// Both menus start collapsed; true means hidden.
    /// </summary>
    private bool _isDropdownMenuCollapsed = true;
    private bool _isNavMenuCollapsed = true;
    /// <summary>
    /// The Bootstrap "collapse" class hides the nav links on narrow screens until the toggler is
    /// clicked; an empty string leaves only "navbar-collapse" on the element, so the links show.
    /// </summary>
    private string NavMenuCssClass => _isNavMenuCollapsed ? "collapse" : string.Empty;

    /// <summary>
    /// Appended to the dropdown-menu class list; "show" makes Bootstrap display the menu, and an
    /// empty string keeps it hidden.
    /// </summary>
    private string DropdownMenuClass => _isDropdownMenuCollapsed ? string.Empty : "show";

    [Inject]
    protected AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    protected PageTitle PageTitle { get; set; } = null!;

    [Inject]
    protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;

    [Inject]
    protected CurrentOrganizationStateStore CurrentOrganizationStateStore { get; set; } = null!;

    /// <summary>
    /// Dropdown label: the selected organization's name, otherwise the person's display name,
    /// otherwise "Not signed in." when no person is loaded.
    /// </summary>
    private string? CurrentContextName => CurrentOrganizationStateStore.CurrentOrganization?.Name
		?? CustomerDisplayName;

	[Inject]
    protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = null!;

    [Inject]
    protected NotificationsStateStore NotificationsStateStore { get; set; } = null!;

    [Inject]
    protected SignatureStateStore SignatureStateStore { get; set; } = null!;

    /// <summary>
    /// The Dashboard link stays visible until signatures for this person have loaded, and
    /// afterwards only if at least one exists. For example, loaded with zero signatures gives
    /// false, so the link disappears.
    /// </summary>
    private bool ShowDashboardLink => !SignatureStateStore.HasLoadedSignaturesFor(PersonId)
        || SignatureStateStore.ForPerson(PersonId).Any();

    private Guid PersonId => LoggedInPersonStateStore.LoggedInPersonId;
    
    private PersonReadDto? LoggedInPerson => LoggedInPersonStateStore.LoggedInPerson;

    private int NotificationCount => NotificationsStateStore.NotificationCount;

    private string CustomerDisplayName => LoggedInPerson?.DisplayName() ?? "Not signed in.";

    /// <summary>
    /// Organizations where the signed-in person holds a membership with any role other than
    /// Disabled; a disabled membership hides the organization from the menu.
    /// </summary>
    private IReadOnlyCollection<OrganizationReadDto> ActiveMemberOrganizations =>
        OrganizationsStateStore.Organizations
            .Where(o => OrganizationsStateStore
                .MembershipsFor(o.Id)
                .Any(m => m.PersonId == PersonId && m.Role != OrganizationMembershipRole.Disabled))
            .ToArray();

    /// <summary>
    /// SingleOrDefault returns null when no active personal organization exists, which drops that
    /// entry and its divider from the menu, and throws if more than one is found.
    /// </summary>
    private OrganizationReadDto? PersonalOrganization =>
        ActiveMemberOrganizations.SingleOrDefault(o => o.IsPersonal);

    /// <summary>
    /// Only non-personal organizations, ordered by name, form the main list; the personal one is
    /// rendered separately above it.
    /// </summary>
    private IReadOnlyCollection<OrganizationReadDto> Organizations =>
        ActiveMemberOrganizations
            .Where(o => !o.IsPersonal)
            .OrderBy(o => o.Name)
            .ToArray();

    /// <summary>
    /// The avatar is the Gravatar URL of the first email address. With no person or no addresses it
    /// falls back to the same versioned favicon the brand logo uses, made absolute against the
    /// app's base URI.
    /// </summary>
    protected Uri ProfileUri => LoggedInPerson?.EmailAddresses.FirstOrDefault()?.Address.GravatarUrl(43)
		?? new Uri(
            new Uri(NavigationManager.BaseUri),
            new Uri($"/favicon.svg?v={ApplicationInfo.AssemblyVersion}", UriKind.Relative));

	protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each pair subscribes now and hands the matching unsubscribe to DoNowThen.UndoOnDispose;
        // adding a new subscription without its undo half would leave the handler attached to the
        // store.
        DoNowThen.UndoOnDispose(
            () => LoggedInPersonStateStore.StateHasChanged += StateHasChanged,
            () => LoggedInPersonStateStore.StateHasChanged -= StateHasChanged);

        DoNowThen.UndoOnDispose(
            () => NavigationManager.LocationChanged += OnLocationChanged,
            () => NavigationManager.LocationChanged -= OnLocationChanged);

        // These two store events call StateHasChanged directly, while the handlers below go
        // through InvokeAsync.
        DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.StateHasChanged += StateHasChanged,
            () => OrganizationsStateStore.StateHasChanged -= StateHasChanged);

        DoNowThen.UndoOnDispose(
            () => CurrentOrganizationStateStore.StateHasChanged += OnStoreChanged,
            () => CurrentOrganizationStateStore.StateHasChanged -= OnStoreChanged);

        DoNowThen.UndoOnDispose(
            () => SignatureStateStore.StateHasChanged += OnStoreChanged,
            () => SignatureStateStore.StateHasChanged -= OnStoreChanged);

        DoNowThen.UndoOnDispose(
            () => NotificationsStateStore.StateHasChanged += OnStoreChanged,
            () => NotificationsStateStore.StateHasChanged -= OnStoreChanged);

        // Membership changes arrive for any person, so the handler filters them before
        // re-rendering.
        DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.OrganizationMembershipChanged += OnOrganizationMembershipChanged,
            () => OrganizationsStateStore.OrganizationMembershipChanged -= OnOrganizationMembershipChanged);
    }

    private void OnOrganizationMembershipChanged(OrganizationMembershipDto membership)
    {
        // When no person is signed in the right side is null, which never equals a Guid, so the
        // change is ignored.
        if (membership.PersonId != LoggedInPerson?.PersonId)
        {
            return;
        }

        InvokeAsync(StateHasChanged);
    }

    private void OnStoreChanged() => InvokeAsync(StateHasChanged);

    /// <summary>
    /// Following any link closes both menus, so an open dropdown or expanded nav does not stay open
    /// on the new page.
    /// </summary>
    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        _isNavMenuCollapsed = true;
        _isDropdownMenuCollapsed = true;
		InvokeAsync(StateHasChanged);
    }

    private void ToggleNavMenu()
    {
        _isNavMenuCollapsed = !_isNavMenuCollapsed;

        StateHasChanged();
    }

    private void ToggleDropdownMenu()
    {
        _isDropdownMenuCollapsed = !_isDropdownMenuCollapsed;

        StateHasChanged();
    }

    /// <summary>
    /// The cast requires the registered provider to be NorreVioAuthenticationStateProvider and
    /// throws otherwise. After signing out it waits two seconds, then navigates with forceLoad
    /// true, which does a full page load of the sign-in route rather than an in-app navigation.
    /// </summary>
    private async Task SignOut()
    {
        await ((NorreVioAuthenticationStateProvider)AuthenticationStateProvider).SignOut();
        await Task.Delay(TimeSpan.FromSeconds(2));
        NavigationManager.NavigateTo(new SignInRoute(), true);
    }

    /// <summary>
    /// Sequence numbers are tied to source positions and must stay unique and unchanged between
    /// renders because the renderer diffs by them. Conditional blocks keep their numbers whether or
    /// not they render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "site-header");
        builder.OpenElement(2, "nav");
        builder.AddAttribute(3, "class", "navbar navbar-expand-md navbar-dark fixed-top bg-dark");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "container-fluid");

        builder.OpenElement(6, "a");
        builder.AddAttribute(7, "class", "navbar-brand");
        // The brand link and the Dashboard nav link both point to the dashboard route.
        builder.AddAttribute(8, "href", new DashboardRoute().RelativeUri);
        builder.OpenElement(9, "img");
        builder.AddAttribute(10, "src", $"/favicon.svg?v={ApplicationInfo.AssemblyVersion}");
        builder.AddAttribute(11, "alt");
        builder.AddAttribute(12, "class", "brand-logo d-inline-block align-text-top rounded-circle");
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n                NorreVio\n            ");
        builder.CloseElement();
        builder.AddMarkupContent(14, "\n            ");

        builder.OpenElement(15, "span");
        builder.AddAttribute(16, "class", "navbar-brand");
        builder.OpenComponent<NewVersionNotification>(17);
        builder.CloseComponent();
        builder.AddMarkupContent(18, "\n                ");
        builder.OpenComponent<SignalRConnectionWarning>(19);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\n            ");

        builder.OpenElement(21, "button");
        builder.AddAttribute(22, "class", "navbar-toggler");
        builder.AddAttribute(23, "type", "button");
        // The narrow-screen toggler flips only the nav collapse flag; aria-expanded mirrors that
        // flag.
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavMenu));
        builder.AddAttribute(25, "aria-controls", "navbarCollapse");
        builder.AddAttribute(26, "aria-expanded", _isNavMenuCollapsed ? "false" : "true");
        builder.AddAttribute(27, "aria-label", "Toggle navigation");
        builder.AddMarkupContent(28, "<span class=\"navbar-toggler-icon\"></span>");
        // The notification badge also sits on the toggler, so the count stays visible while the
        // nav is collapsed.
        if (NotificationCount > 0)
        {
            builder.OpenElement(29, "span");
            builder.AddAttribute(30, "class", "badge rounded-pill text-bg-info");
            builder.AddContent(31, NotificationCount);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(32, "\n            ");

        builder.OpenElement(33, "div");
        // The id here must match the toggler's aria-controls value.
        builder.AddAttribute(34, "class", NavMenuCssClass + " navbar-collapse");
        builder.AddAttribute(35, "id", "navbarCollapse");

        builder.OpenElement(36, "ul");
        builder.AddAttribute(37, "class", "navbar-nav");
        // No NotAuthorized fragment is given here, so signed-out users see an empty list on the
        // left.
        builder.OpenComponent<AuthorizeView>(38);
        builder.AddAttribute(39, "Authorized", (RenderFragment<AuthenticationState>)(context => linksBuilder =>
        {
            if (ShowDashboardLink)
            {
                linksBuilder.OpenElement(40, "li");
                linksBuilder.AddAttribute(41, "class", "nav-item");
                linksBuilder.OpenElement(42, "a");
                linksBuilder.AddAttribute(43, "class", "nav-link");
                linksBuilder.AddAttribute(44, "href", new DashboardRoute().RelativeUri);
                linksBuilder.AddContent(45, "Dashboard");
                linksBuilder.CloseElement();
                linksBuilder.CloseElement();
            }

            linksBuilder.OpenElement(46, "li");
            linksBuilder.AddAttribute(47, "class", "nav-item");
            linksBuilder.OpenElement(48, "a");
            linksBuilder.AddAttribute(49, "class", "nav-link");
            // Uses PersonId from the store, so the link targets the logged-in person's signatures.
            linksBuilder.AddAttribute(50, "href", new SignatureListRoute(PersonId).RelativeUri);
            linksBuilder.AddContent(51, "My signatures");
            linksBuilder.CloseElement();
            linksBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(52, "\n\n                ");

        builder.OpenElement(53, "ul");
        builder.AddAttribute(54, "class", "navbar-nav ms-auto");
        builder.OpenElement(55, "li");
        builder.AddAttribute(56, "class", "nav-item dropdown");
        builder.OpenComponent<AuthorizeView>(57);
        builder.AddAttribute(58, "Authorized", (RenderFragment<AuthenticationState>)(context => menuBuilder =>
        {
            menuBuilder.OpenElement(59, "button");
            menuBuilder.AddAttribute(60, "type", "button");
            menuBuilder.AddAttribute(61, "class", "dropdown-toggle nav-link");
            // Both the signed-in and signed-out toggles read and flip the same flag, so only one
            // dropdown state exists.
            menuBuilder.AddAttribute(62, "aria-expanded", _isDropdownMenuCollapsed ? "false" : "true");
            menuBuilder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDropdownMenu));
            menuBuilder.AddContent(64, CurrentContextName);
            menuBuilder.AddMarkupContent(65, "\n                                    ");
            menuBuilder.OpenElement(66, "img");
            menuBuilder.AddAttribute(67, "class", "nav-avatar rounded-circle");
            menuBuilder.AddAttribute(68, "src", ProfileUri.ToString());
            menuBuilder.AddAttribute(69, "alt", "Profile photo");
            menuBuilder.CloseElement();
            if (NotificationCount > 0)
            {
                menuBuilder.OpenElement(70, "span");
                menuBuilder.AddAttribute(71, "class", "badge rounded-pill text-bg-info");
                menuBuilder.AddContent(72, NotificationCount);
                menuBuilder.CloseElement();
            }
            menuBuilder.CloseElement();
            menuBuilder.AddMarkupContent(73, "\n\n                                ");

            menuBuilder.OpenElement(74, "div");
            // DropdownMenuClass supplies "show" only while the dropdown flag is false.
            menuBuilder.AddAttribute(75, "class", "dropdown-menu dropdown-menu-end " + DropdownMenuClass);

            // The personal organization comes first and gets its own divider; without one, the
            // list starts directly with the other organizations.
            if (PersonalOrganization is not null)
            {
                menuBuilder.OpenComponent<NavLink>(76);
                // An empty ActiveClass stops NavLink from marking the current organization's entry
                // as active, so every item looks the same.
                menuBuilder.AddComponentParameter(77, "ActiveClass", "");
                menuBuilder.AddComponentParameter(78, "class", "dropdown-item");
                menuBuilder.AddComponentParameter(79, "href",
                    new OrganizationMemberListRoute(PersonalOrganization.Id, OrganizationMemberListRoute.ViewModes.List).RelativeUri);
                menuBuilder.AddAttribute(80, "ChildContent", (RenderFragment)(nameBuilder =>
                    nameBuilder.AddContent(81, PersonalOrganization.Name)));
                menuBuilder.CloseComponent();
                menuBuilder.AddMarkupContent(82, "\n                                        <div class=\"dropdown-divider\"></div>");
            }

            // Each foreach iteration has its own variable, so the ChildContent lambda shows this
            // item's name rather than the last one's.
            foreach (var organization in Organizations)
            {
                menuBuilder.OpenComponent<NavLink>(83);
                menuBuilder.AddComponentParameter(84, "ActiveClass", "");
                menuBuilder.AddComponentParameter(85, "class", "dropdown-item");
                menuBuilder.AddComponentParameter(86, "href",
                    new OrganizationMemberListRoute(organization.Id, OrganizationMemberListRoute.ViewModes.List).RelativeUri);
                menuBuilder.AddAttribute(87, "ChildContent", (RenderFragment)(nameBuilder =>
                    nameBuilder.AddContent(88, organization.Name)));
                menuBuilder.CloseComponent();
            }

            // The create link and later entries always render, even when the person belongs to no
            // organizations.
            menuBuilder.AddMarkupContent(89, "<div class=\"dropdown-divider\"></div>\n                                    ");
            menuBuilder.OpenElement(90, "a");
            menuBuilder.AddAttribute(91, "class", "dropdown-item");
            menuBuilder.AddAttribute(92, "href", new OrganizationCreateRoute().RelativeUri);
            menuBuilder.AddMarkupContent(93, "Create new organization…");
            menuBuilder.CloseElement();
            menuBuilder.AddMarkupContent(94, "\n                                    <div class=\"dropdown-divider\"></div>\n                                    ");

            menuBuilder.OpenElement(95, "a");
            menuBuilder.AddAttribute(96, "class", "dropdown-item");
            menuBuilder.AddAttribute(97, "href", new ProfileDetailsRoute().RelativeUri);
            menuBuilder.AddMarkupContent(98, "\n                                        My profile\n");
            // The notification count is repeated on the My profile entry.
            if (NotificationCount > 0)
            {
                menuBuilder.OpenElement(99, "span");
                menuBuilder.AddAttribute(100, "class", "badge rounded-pill text-bg-info");
                menuBuilder.AddContent(101, NotificationCount);
                menuBuilder.CloseElement();
            }
            menuBuilder.CloseElement();
            menuBuilder.AddMarkupContent(102, "\n                                    <div class=\"dropdown-divider\"></div>\n                                    ");

            menuBuilder.OpenElement(103, "button");
            menuBuilder.AddAttribute(104, "class", "dropdown-item");
            menuBuilder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignOut));
            menuBuilder.AddContent(106, "Sign out");
            menuBuilder.CloseElement();

            menuBuilder.CloseElement();
        }));
        // The signed-out toggle has no text content, so aria-label gives it an accessible name.
        builder.AddAttribute(107, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => menuBuilder =>
        {
            menuBuilder.OpenElement(108, "button");
            menuBuilder.AddAttribute(109, "type", "button");
            menuBuilder.AddAttribute(110, "class", "dropdown-toggle nav-link");
            menuBuilder.AddAttribute(111, "aria-label", "Account menu");
            menuBuilder.AddAttribute(112, "aria-expanded", _isDropdownMenuCollapsed ? "false" : "true");
            menuBuilder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDropdownMenu));
            menuBuilder.CloseElement();
            menuBuilder.AddMarkupContent(114, "\n                                ");

            menuBuilder.OpenElement(115, "div");
            menuBuilder.AddAttribute(116, "class", "dropdown-menu dropdown-menu-end " + DropdownMenuClass);

            // Signed-out users get links to sign in, sign up and reset password instead of
            // organizations.
            menuBuilder.OpenElement(117, "a");
            menuBuilder.AddAttribute(118, "class", "dropdown-item");
            menuBuilder.AddAttribute(119, "href", new SignInRoute().RelativeUri);
            menuBuilder.AddContent(120, "Sign in");
            menuBuilder.CloseElement();
            menuBuilder.AddMarkupContent(121, "\n                                    ");

            menuBuilder.OpenElement(122, "a");
            menuBuilder.AddAttribute(123, "class", "dropdown-item");
            menuBuilder.AddAttribute(124, "href", new SignUpRoute().RelativeUri);
            menuBuilder.AddContent(125, "Sign up");
            menuBuilder.CloseElement();
            menuBuilder.AddMarkupContent(126, "\n                                    ");

            menuBuilder.OpenElement(127, "a");
            menuBuilder.AddAttribute(128, "class", "dropdown-item");
            menuBuilder.AddAttribute(129, "href", new ResetPasswordRoute().RelativeUri);
            menuBuilder.AddContent(130, "Reset password");
            menuBuilder.CloseElement();

            menuBuilder.CloseElement();
        }));
        builder.CloseComponent();
        // Closes the right-hand list item, then its list.
        builder.CloseElement();
        builder.CloseElement();

        // Closes, in order, the collapsible div, the container, the nav and the header.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
