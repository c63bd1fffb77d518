/*
 * Renders the signed-in person's dashboard by hand through BuildRenderTree. It shows an optional
 * row of seasonal stock template previews for the current organization, then the organizations
 * where the person holds a role other than Member, then a card with the connector address and
 * assistant setup links. OnInitialized subscribes to seven store and provider events through
 * DoNowThen, so every handler is detached when the component is disposed. Each handler goes back
 * through InvokeAsync, either to re-render or to re-check the redirect. All displayed data is read
 * from the stores at render time through computed properties rather than kept in fields. Once the
 * person's signatures are known to be loaded and none exist, the page replaces itself in history
 * with the person's signature list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NodaTime;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Templates;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Infrastructure.TermsOfService;
using NorreVio.App.Client.Pages.Signatures;
using NorreVio.App.Client.Services;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Configuration;
using NorreVio.Common.Routes.Client.Pages.Organizations;
using NorreVio.Common.Routes.Client.Pages.Organizations.OrganizationTemplate;
using Microsoft.AspNetCore.Authorization;
using MemberListRoute = NorreVio.Common.Routes.Client.Pages.Organizations.Members.ListRoute;
using SignatureListRoute = NorreVio.Common.Routes.Client.Pages.Signatures.ListRoute;

namespace NorreVio.App.Client.Pages
{
    [Route("/dashboard")]
    [Authorize]
    public class Dashboard : SafeComponentBase
    {
        /// <summary>
        /// Used only as the src of the decorative image in the assistant card.
        /// </summary>
        private const string MonsterUrl = "/assets/images/monsters/olga.svg";
        /// <summary>
        /// Lets a template whose NotBefore is up to 60 days after now still qualify. For example, a
        /// template starting in 45 days is shown, while one starting in 75 days is not.
        /// </summary>
        private static readonly Duration _seasonalTemplateLookAhead = Duration.FromDays(60);
        /// <summary>
        /// Caps the seasonal row at six previews after sorting.
        /// </summary>
        private const int _seasonalTemplateCount = 6;

        #region Injections

        [Inject] protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = null!;
        [Inject] protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;
        [Inject] protected TemplatesStateStore TemplatesStateStore { get; set; } = null!;
        [Inject] protected ApiEndpointConfiguration ApiEndpointConfiguration { get; set; } = null!;
        [Inject] protected IClock Clock { get; set; } = null!;
        [Inject] protected CurrentOrganizationStateStore CurrentOrganizationStateStore { get; set; } = null!;
        [Inject] protected DummySignatureFieldsProvider DummySignatureFieldsProvider { get; set; } = null!;
        [Inject] protected SignatureStateStore SignatureStateStore { get; set; } = null!;
        [Inject] protected NavigationManager NavigationManager { get; set; } = null!;

        /// <summary>
        /// Read through on every access, so each render sees the provider's current value. A null
        /// value hides the whole seasonal card.
        /// </summary>
        private DummySignatureFields? DummySignatureFields => DummySignatureFieldsProvider.Value;
        private OrganizationReadDto? CurrentOrganization => CurrentOrganizationStateStore.CurrentOrganization;
        #endregion

        /// <summary>
        /// RedirectIfThereAreNoSignatures does nothing while this equals Guid.Empty.
        /// </summary>
        private Guid PersonId => LoggedInPersonStateStore.LoggedInPersonId;
        /// <summary>
        /// The filter keeps organizations where the person's role is anything but Member. An
        /// organization with no membership row for the person yields a null role and is left out.
        /// Descending on IsPersonal puts personal organizations first, because true sorts after
        /// false. Ties are then ordered by name. The array is rebuilt on every access.
        /// </summary>
        private IReadOnlyCollection<OrganizationReadDto> Organizations =>
            OrganizationsStateStore.Organizations
                .Where(o => RoleIn(o) is { } role && role != OrganizationMembershipRole.Member)
                .OrderByDescending(o => o.IsPersonal)
                .ThenBy(o => o.Name)
                .ToArray();

        /// <summary>
        /// Stock templates that have just become available — or soon will — shown as a 
        /// horizontal row of mini previews.
        /// </summary>
        private IReadOnlyCollection<StockTemplateDto> UpcomingSeasonalTemplates =>
            DashboardLogic.UpcomingSeasonalTemplates(
                TemplatesStateStore.AllStockTemplates,
                Clock.GetCurrentInstant(),
                _seasonalTemplateLookAhead,
                _seasonalTemplateCount);

        /// <summary>
        /// Resolved as a relative URI against the endpoint. A base ending in "/api/" gives
        /// ".../api/mcp", but "/api" without the trailing slash has its last segment replaced,
        /// giving ".../mcp".
        /// </summary>
        private string McpUrl =>
            new Uri(ApiEndpointConfiguration.Endpoint, "mcp").AbsoluteUri;

        /// <summary>
        /// Recomputed on each read, so each of the three assistant links builds it again.
        /// </summary>
        private string ConnectorPrompt =>
            AssistantSetupLinks.ConnectorPrompt(ApiEndpointConfiguration.Endpoint);

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Each UndoOnDispose call stores the matching unsubscribe before subscribing, so
            // disposing the component detaches every handler. Without this, the stores would keep
            // holding delegates to a disposed component and keep asking it to render.
            DoNowThen.UndoOnDispose(
                () => LoggedInPersonStateStore.StateHasChanged += OnStateChanged,
                () => LoggedInPersonStateStore.StateHasChanged -= OnStateChanged);
            DoNowThen.UndoOnDispose(
                () => OrganizationsStateStore.StateHasChanged += OnStateChanged,
                () => OrganizationsStateStore.StateHasChanged -= OnStateChanged);
            DoNowThen.UndoOnDispose(
                () => OrganizationsStateStore.OrganizationMembershipChanged += OnOrganizationMembershipChanged,
                () => OrganizationsStateStore.OrganizationMembershipChanged -= OnOrganizationMembershipChanged);
            DoNowThen.UndoOnDispose(
                () => TemplatesStateStore.StateHasChanged += OnStateChanged,
                () => TemplatesStateStore.StateHasChanged -= OnStateChanged);
            DoNowThen.UndoOnDispose(
                () => CurrentOrganizationStateStore.StateHasChanged += OnStateChanged,
                () => CurrentOrganizationStateStore.StateHasChanged -= OnStateChanged);
            DoNowThen.UndoOnDispose(
                () => DummySignatureFieldsProvider.ValueChanged += OnDummySignatureFieldsChanged,
                () => DummySignatureFieldsProvider.ValueChanged -= OnDummySignatureFieldsChanged);
            DoNowThen.UndoOnDispose(
                () => SignatureStateStore.StateHasChanged += OnSignaturesChanged,
                () => SignatureStateStore.StateHasChanged -= OnSignaturesChanged);
            // Checked once at startup because the signatures may already be loaded, in which case
            // no store change may follow to trigger OnSignaturesChanged.
            RedirectIfThereAreNoSignatures();

            // Runs over every organization in the store rather than the filtered Organizations
            // property, because that filter itself reads memberships. Membership changes then
            // arrive through OrganizationMembershipChanged and cause a re-render.
            foreach (var organization in OrganizationsStateStore.Organizations)
            {
                OrganizationsStateStore.BumpMemberships(organization.Id);
            }
        }

        /// <summary>
        /// Finds the person's own membership row for the organization. It returns null when there
        /// is none, which Organizations uses to exclude the organization and NeedsTermsAcceptance
        /// treats as not being an administrator.
        /// </summary>
        private OrganizationMembershipRole? RoleIn(OrganizationReadDto organization) => OrganizationsStateStore
            .MembershipsFor(organization.Id)
            .FirstOrDefault(m => m.PersonId == PersonId)?.Role;

        /// <summary>
        /// Only administrators are prompted. Any other role, or no membership at all, gets no terms
        /// link even when the current terms are not accepted.
        /// </summary>
        private bool NeedsTermsAcceptance(OrganizationReadDto organization) =>
            RoleIn(organization) == OrganizationMembershipRole.Administrator
            && !OrganizationTermsOfServiceGateLogic.HasAcceptedCurrentTerms(organization);

        /// <summary>
        /// Counts memberships whose role is not Member. For example, the roles Administrator,
        /// Administrator and Member give 2.
        /// </summary>
        private int ActiveMemberCount(OrganizationReadDto organization) => OrganizationsStateStore
            .MembershipsFor(organization.Id)
            .Count(m => m.Role != OrganizationMembershipRole.Member);

        /// <summary>
        /// A future NotBefore is checked first, so a template that starts later and also has an end
        /// shows only its start. One with a past or missing NotBefore and a NotAfter shows its end.
        /// Anything else reads "Available now".
        /// </summary>
        private static string Describe(StockTemplateDto template, Instant now)
        {
            if (template.NotBefore is { } start && start > now) return $"Available from {Format(start)}";
            // Reached also when NotBefore is in the past. For example, a template that started
            // last week and ends next month reads "Available until" that end date.
            if (template.NotAfter is { } end) return $"Available until {Format(end)}";
            return "Available now";
        }

        private static string Format(Instant instant)
        {
            // ToLocalTime shifts the UTC value into the runtime's local time zone, so near
            // midnight the day shown can differ from the UTC day. The "d MMMM" format prints an
            // unpadded day and the full month name in the current culture, with no year, e.g. "5
            // March".
            var date = instant.ToDateTimeUtc().ToLocalTime();
            return date.ToString("d MMMM");
        }

        /// <summary>
        /// Events can be raised outside the renderer's synchronization context, so the re-render is
        /// queued through InvokeAsync. The returned task is discarded.
        /// </summary>
        private void OnStateChanged() => InvokeAsync(StateHasChanged);

        private void RedirectIfThereAreNoSignatures()
        {
            if (PersonId == Guid.Empty)
                return;

            // An empty signature list is taken to mean "no signatures" only once loading for this
            // person has finished.
            if (!SignatureStateStore.HasLoadedSignaturesFor(PersonId))
                return;

            if (SignatureStateStore.ForPerson(PersonId).Any())
                return;

            // replace: true swaps the dashboard's history entry for the signature list, so Back
            // does not land here and redirect again. forceLoad: false keeps it a client-side
            // navigation.
            NavigationManager.NavigateTo(new SignatureListRoute(PersonId).RelativeUri.ToString(), forceLoad: false, replace: true);
        }
        /// <summary>
        /// Every signature store change re-runs the check on the renderer's context, so an update
        /// that leaves the person with no signatures also sends them away.
        /// </summary>
        private void OnSignaturesChanged() => InvokeAsync(RedirectIfThereAreNoSignatures);

        /// <summary>
        /// The payload is ignored, because the render reads the current value back through
        /// DummySignatureFields.
        /// </summary>
        private void OnDummySignatureFieldsChanged(DummySignatureFields? fields) => InvokeAsync(StateHasChanged);

        /// <summary>
        /// Re-renders because the organization filter, the role checks and the member counts all
        /// read memberships at render time.
        /// </summary>
        private void OnOrganizationMembershipChanged(OrganizationMembershipDto membership) =>
            InvokeAsync(StateHasChanged);

        /// <summary>
        /// Sequence numbers are constants tied to code position, not to items. The loops reuse the
        /// same numbers on every iteration, and the diff relies on them together with SetKey to
        /// match old and new output.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageHeader>(0);
            builder.AddComponentParameter(1, "Value", "Dashboard");
            builder.CloseComponent();

            // The card is skipped unless there is at least one template, a current organization
            // and dummy fields. Each preview needs the fields and each link needs the organization
            // id. UpcomingSeasonalTemplates is computed here and again for the loop.
            if (UpcomingSeasonalTemplates.Any() && CurrentOrganization is not null && DummySignatureFields is not null)
            {
                // Read once so every Describe call in this render compares against the same
                // instant. The template selection itself uses its own separate clock reads.
                var now = Clock.GetCurrentInstant();
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "card mb-4");
                builder.AddMarkupContent(4, "<div class=\"card-header\"><h2 class=\"h5 mb-0\">Seasonal templates</h2></div>\n");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "card-body");

                builder.OpenElement(7, "p");
                builder.AddAttribute(8, "class", "card-text");
                builder.AddContent(9, "Choose one for ");
                builder.AddContent(10, CurrentOrganization.Name);
                builder.AddContent(11, ":");
                builder.CloseElement();
                builder.AddMarkupContent(12, "\n");

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "row g-2 flex-nowrap overflow-auto pb-2");
                foreach (var template in UpcomingSeasonalTemplates)
                {
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "col-auto");
                    builder.AddAttribute(17, "style", "width: 181px;");
                    // Keying by template id lets the renderer keep each preview's component
                    // matched to its template when the selection or order changes, instead of
                    // reusing tiles by position.
                    builder.SetKey(template.Id);

                    builder.OpenElement(18, "a");
                    builder.AddAttribute(19, "class", "text-decoration-none");
                    // The edit page opens with its search preset to the template name, under the
                    // current organization rather than any organization from the list below.
                    builder.AddAttribute(20, "href", new NorreVio.Common.Routes.Client.Pages.Organizations.OrganizationTemplate.EditRoute(CurrentOrganization.Id) { Search = template.Name }.RelativeUri);
                    builder.OpenComponent<SignaturePreview>(21);
                    builder.AddComponentParameter(22, "TemplateHtml", template.Html);
                    builder.AddComponentParameter(23, "Fields", DummySignatureFields.Fields);
                    builder.AddComponentParameter(24, "Scale", (double?)0.3);
                    builder.CloseComponent();
                    builder.AddMarkupContent(25, "\n");
                    builder.OpenElement(26, "strong");
                    builder.AddContent(27, template.Name);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.AddMarkupContent(28, "\n<br>\n");
                    builder.OpenElement(29, "small");
                    builder.AddAttribute(30, "class", "text-muted");
                    builder.AddContent(31, Describe(template, now));
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "row");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "col-md-6 mb-4");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "card h-100");
            builder.AddMarkupContent(38, "<div class=\"card-header\"><h2 class=\"h5 mb-0\">Your organisations</h2></div>\n");
            builder.OpenElement(39, "ul");
            builder.AddAttribute(40, "class", "list-group list-group-flush");
            // Organizations is evaluated once for this loop, re-filtering and re-sorting from the
            // stores.
            foreach (var organization in Organizations)
            {
                builder.OpenElement(41, "li");
                builder.AddAttribute(42, "class", "list-group-item d-flex flex-wrap align-items-center");
                // Keying by organization id keeps each row matched to its organization when rows
                // are added, removed or reordered.
                builder.SetKey(organization.Id);

                builder.OpenElement(43, "span");
                builder.AddAttribute(44, "class", "me-auto");
                builder.OpenElement(45, "strong");
                builder.AddContent(46, organization.Name);
                builder.CloseElement();
                if (organization.IsPersonal)
                {
                    builder.AddMarkupContent(47, "<span class=\"badge text-bg-secondary ms-1\">Personal</span>");
                }
                builder.OpenElement(48, "span");
                builder.AddAttribute(49, "class", "text-muted ms-2");
                builder.AddContent(50, ActiveMemberCount(organization));
                builder.AddContent(51, " ");
                // ActiveMemberCount runs a second time here to choose the plural. A count of 1
                // gives "1 member", while 0 or 3 give "0 members" or "3 members".
                builder.AddContent(52, ActiveMemberCount(organization) == 1 ? "member" : "members");
                builder.CloseElement();
                builder.CloseElement();

                // Placed before the other links so administrators with unaccepted terms see the
                // prompt first in the row.
                if (NeedsTermsAcceptance(organization))
                {
                    builder.OpenElement(53, "a");
                    builder.AddAttribute(54, "class", "ms-3");
                    builder.AddAttribute(55, "href", new AcceptTermsOfServiceRoute(organization.Id).RelativeUri);
                    builder.AddContent(56, "Accept terms of service");
                    builder.CloseElement();
                }

                builder.OpenElement(57, "a");
                builder.AddAttribute(58, "class", "ms-3");
                // Both links open the same member list route for this organization and differ only
                // in view mode: Tile is labelled "Signatures" and List is labelled "Members".
                builder.AddAttribute(59, "href", new MemberListRoute(organization.Id, MemberListRoute.ViewModes.Tile).RelativeUri);
                builder.AddContent(60, "Signatures");
                builder.CloseElement();
                builder.AddMarkupContent(61, "\n");
                builder.OpenElement(62, "a");
                builder.AddAttribute(63, "class", "ms-3");
                builder.AddAttribute(64, "href", new MemberListRoute(organization.Id, MemberListRoute.ViewModes.List).RelativeUri);
                builder.AddContent(65, "Members");
                builder.CloseElement();

                builder.CloseElement();
            }
            // These three closes end the list, the card and the left column, in reverse of their
            // opening order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(66, "\n\n");

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "col-md-6 mb-4");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "card h-100");
            builder.AddMarkupContent(71, "<div class=\"card-header\"><h2 class=\"h5 mb-0\">Add NorreVio to your AI</h2></div>\n");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "card-body");

            builder.OpenElement(74, "img");
            builder.AddAttribute(75, "class", "float-end ms-3 mb-2");
            builder.AddAttribute(76, "src", MonsterUrl);
            // Adding the attribute with only a name renders an empty alt, which marks the image as
            // decorative.
            builder.AddAttribute(77, "alt");
            builder.AddAttribute(78, "style", "max-width: 160px;");
            builder.CloseElement();
            builder.AddMarkupContent(79, "\n");
            builder.AddMarkupContent(80, "<p>\nYour AI assistant can manage your signatures for you. Add the NorreVio connector to it using this address:\n</p>\n");

            builder.OpenElement(81, "p");
            builder.OpenElement(82, "code");
            builder.AddContent(83, McpUrl);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(84, "\n");
            builder.AddMarkupContent(85, "<p>Or let your assistant walk you through it:</p>\n");

            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "d-flex flex-wrap");

            builder.OpenElement(88, "a");
            builder.AddAttribute(89, "class", "btn btn-outline-primary me-2 mb-2");
            // Opens each assistant in a new tab. rel noopener leaves the opened page without a
            // reference back to this window.
            builder.AddAttribute(90, "target", "_blank");
            builder.AddAttribute(91, "rel", "noopener");
            // Each of the three links is built by AssistantSetupLinks from the same
            // ConnectorPrompt, which is derived from the API endpoint.
            builder.AddAttribute(92, "href", AssistantSetupLinks.ChatGpt(ConnectorPrompt));
            builder.AddContent(93, "Use ChatGPT");
            builder.CloseElement();
            builder.AddMarkupContent(94, "\n");

            builder.OpenElement(95, "a");
            builder.AddAttribute(96, "class", "btn btn-outline-primary me-2 mb-2");
            builder.AddAttribute(97, "target", "_blank");
            builder.AddAttribute(98, "rel", "noopener");
            builder.AddAttribute(99, "href", AssistantSetupLinks.Claude(ConnectorPrompt));
            builder.AddContent(100, "Use Claude");
            builder.CloseElement();
            builder.AddMarkupContent(101, "\n");

            builder.OpenElement(102, "a");
            builder.AddAttribute(103, "class", "btn btn-outline-primary me-2 mb-2");
            builder.AddAttribute(104, "target", "_blank");
            builder.AddAttribute(105, "rel", "noopener");
            builder.AddAttribute(106, "href", AssistantSetupLinks.Gemini(ConnectorPrompt));
            builder.AddContent(107, "Use Gemini");
            builder.CloseElement();

            // Closes the button row, the card body, the card and the right column.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Ends the row div that holds both columns.
            builder.CloseElement();
        }
    }
}
