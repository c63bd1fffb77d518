/*
 * Shows the members of one organization, whose id comes from the route, and lets the user filter
 * them by name. The ViewModels property rebuilds the list on every read. It joins the
 * organization's memberships from OrganizationsStateStore with people from PersonStateStore and
 * signatures from SignatureStateStore. FilteredViewModels then keeps the members whose name
 * contains every search token. On initialization the page subscribes to four change events, each
 * through DoNowThen.UndoOnDispose with a matching unsubscribe action. Each handler re-renders only
 * when the change concerns this organization or one of its members.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.Common;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.Routes.Client.Pages.Organizations.Members;
using NorreVio.Common.Routes.Client.Pages.Organizations.Members.Invitations;
using Severity = NorreVio.App.Client.Services.Alerts.Severity;

namespace NorreVio.App.Client.Pages.Organizations.Members;

[Authorize]
[Route("organizations/{organizationId:guid}/members/{viewMode}")]
[Layout(typeof(OrganizationLayout))]
public partial class List : SafeComponentBase
{
    [Inject] protected OrganizationProvider OrganizationProvider { get; set; } = null!;

    [Required] public OrganizationReadDto Organization => OrganizationProvider.Value!;

    [Inject] protected PersonStateStore PersonStateStore { get; set; } = null!;

    [Inject] protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;

    [Inject] protected SignatureStateStore SignatureStateStore { get; set; } = null!;

    [Parameter]
    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    private ListRoute.ViewModes _viewMode = ListRoute.ViewModes.Tile;

    [Parameter]
    [Required]
    public string ViewMode
    {
        // The route segment is parsed into the enum, and the getter returns the enum name rather
        // than the raw route text.
        get => _viewMode.ToString();
        set
        {
            // If the value does not parse, the previous mode is kept, which starts as Tile.
            if (Enum.TryParse(value, out ListRoute.ViewModes mode))
            {
                _viewMode = mode;
            }
        }
    }

    private IReadOnlyCollection<OrganizationMembershipDto> Memberships =>
        OrganizationsStateStore.MembershipsFor(OrganizationId);

    private IReadOnlyCollection<OrganizationMemberViewModel> ViewModels
    {
        get
        {
            var organizationId = OrganizationId;
            var people = PersonStateStore.People;
            var signatures = SignatureStateStore.Signatures;
            // This is an inner join, so a membership whose person is not yet in
            // PersonStateStore.People is left out of the list. A person with two memberships would
            // appear twice.
            return Memberships.Join(
                    people,
                    membership => membership.PersonId,
                    member => member.PersonId,
                    (m, p) =>
                    {
                        // Only addresses owned by this organization are shown, sorted by address.
                        // The lambda reads the local copy of OrganizationId taken above.
                        var ownedEmailAddresses = p.EmailAddresses
                            .Where(ea => ea.OwnedBy == organizationId)
                            .OrderBy(ea => ea.Address)
                            .ToArray();
                        // Keeps this person's signatures that are tied to one of the owned
                        // addresses, ordered by signature name.
                        var signaturesForEmailAddress = signatures
                            .Where(s => s.PersonId == p.PersonId)
                            .Where(s => ownedEmailAddresses.Any(ea => s.EmailAddressId == ea.Id))
                            .OrderBy(s => s.Name)
                            .ToArray();

                        return new OrganizationMemberViewModel(
                            p.PersonId,
                            p.GivenName,
                            p.FamilyName,
                            ownedEmailAddresses,
                            signaturesForEmailAddress,
                            m.Role);
                    }
                )
                .ToArray();
        }
    }

    protected IReadOnlyCollection<OrganizationMemberViewModel> FilteredViewModels
    {
        get
        {
            // A null expression becomes empty. For example, "  ann   smith " yields ["ann",
            // "smith"]. Tokens that are only whitespace other than spaces, such as a tab, are
            // trimmed to empty and then dropped.
            var searchTokens = (SearchExpression ?? string.Empty)
                .Split(" ", StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .ToArray();
            // With no tokens, All is true for every member, so the whole list is returned.
            return ViewModels
                .Where(m => MatchesSearchTokens(m, searchTokens))
                .ToArray();
        }
    }

    protected string? SearchExpression { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        DoNowThen.UndoOnDispose(
            () => OrganizationProvider.ValueChanged += OnOrganizationChanged,
            () => OrganizationProvider.ValueChanged -= OnOrganizationChanged);

        DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.OrganizationMembershipChanged += OnOrganizationMembershipChanged,
            () => OrganizationsStateStore.OrganizationMembershipChanged -= OnOrganizationMembershipChanged);

        DoNowThen.UndoOnDispose(
            () => PersonStateStore.PersonChanged += OnPersonChanged,
            () => PersonStateStore.PersonChanged -= OnPersonChanged);

        DoNowThen.UndoOnDispose(
            () => SignatureStateStore.SignatureChanged += OnSignatureChanged,
            () => SignatureStateStore.SignatureChanged -= OnSignatureChanged);
    }

    private void OnSignatureChanged(SignatureReadDto signature)
    {
        // Ignores signatures of people who are not members of this organization.
        if (Memberships.Where(m => m.PersonId == signature.PersonId).None())
        {
            return;
        }

        // InvokeAsync dispatches the render onto the component's renderer context, because the
        // event can be raised outside it.
        InvokeAsync(StateHasChanged);
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        InvokeAsync(StateHasChanged);
    }

    private void OnOrganizationMembershipChanged(OrganizationMembershipDto membership)
    {
        // Membership changes for other organizations do not affect this page.
        if (membership.OrganizationId != OrganizationId)
        {
            return;
        }

        InvokeAsync(StateHasChanged);
    }

    private void OnPersonChanged(Api.Contracts.Person.PersonReadDto person)
    {
        // Only people who appear in this organization's memberships trigger a re-render.
        if (Memberships.None(m => m.PersonId == person.PersonId))
        {
            return;
        }

        InvokeAsync(StateHasChanged);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // This runs on every parameter set, so navigating to another organizationId also calls
        // BumpMemberships for the new id.
        OrganizationsStateStore.BumpMemberships(OrganizationId);
    }

    private bool MatchesSearchTokens(
        OrganizationMemberViewModel member,
        string[] searchTokens)
    {
        // Matching uses only given and family name, so email addresses and signatures are not
        // searched.
        var searchRepresentation = member.GivenName + " " + member.FamilyName;

        // Each token must occur somewhere as a case-insensitive substring. For example, "ann smi"
        // matches "Ann Smith", but "ann jones" does not. Tokens never contain spaces, so they
        // cannot span the joining space.
        return searchTokens.All(t => searchRepresentation.Contains(t, StringComparison.OrdinalIgnoreCase));
    }

    private void ClearSearchExpression()
    {
        // Setting an empty string has the same effect as null: no tokens, and every member is
        // shown.
        SearchExpression = string.Empty;
        StateHasChanged();
    }
}
