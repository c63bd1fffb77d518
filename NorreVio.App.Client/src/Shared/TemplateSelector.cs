/*
 * Shows a searchable, paged grid of template cards drawn from personal, organization and stock
 * templates, each with an ownership line, a signature preview filled with dummy fields, name,
 * description, an optional window badge and caller-supplied links. Typing updates SearchExpression
 * on every keystroke, which resets paging to the first page; Templates is re-filtered on each
 * render and sliced by TemplatePaging into pages of PageSize. Pager buttons only change PageIndex,
 * and the next render picks the new slice. Previews re-render when the dummy signature fields
 * provider reports new values.
 */
using System.ComponentModel.DataAnnotations;
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages;
using NorreVio.App.Client.Services;
using NorreVio.App.Client.Services.Templates;
using NorreVio.Common.Routes.Client.Pages;
using NorreVio.Common.Routes.Client.Pages.Templates;

namespace NorreVio.App.Client.Shared;

public class TemplateSelector : SafeComponentBase
{
    /// <summary>
    /// Cards per page; the range line and pager appear only when TemplatePaging reports more than
    /// one page.
    /// </summary>
    private const int PageSize = 24;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    protected DummySignatureFieldsProvider DummySignatureFieldsProvider { get; set; } = null!;

    [Inject]
    protected PersonStateStore PersonStateStore { get; set; } = null!;

    [Inject]
    protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;

    [Inject]
    protected TemplatesStateStore TemplatesStateStore { get; set; } = null!;

    /// <summary>
    /// Optional per-template fragment rendered in each card footer; when null the footer holds only
    /// the badge, if any.
    /// </summary>
    [Parameter]
    [Optional]
    public RenderFragment<TemplateDto>? LinksTemplate { get; set; }

    /// <summary>
    /// Backing field for SearchExpression; OnInitialized writes it directly, so the initial value
    /// skips the setter.
    /// </summary>
    private string _searchExpression = string.Empty;

    /// <summary>
    /// An expression to search template names and descriptions, pre-populated when rendering.
    /// </summary>
    [Parameter]
    [Optional]
    public string? InitialSearchExpression { get; set; }

    protected string SearchExpression
    {
        get => _searchExpression;
        set
        {
            // Equal values return early, so re-binding the same text doesn't move the user off
            // their current page.
            if (_searchExpression == value) return;
            _searchExpression = value;
            // Start back at the first page whenever the filtered results change.
            PageIndex = 0;
        }
    }

    /// <summary>
    /// Zero-based index of the page currently shown.
    /// </summary>
    protected int PageIndex { get; set; }

    /// <summary>
    /// Required collections from the parent; Templates enumerates all three through Union, so a
    /// null one would throw there.
    /// </summary>
    [Parameter]
    [Required]
    public IReadOnlyCollection<CustomTemplateDto> PersonalTemplates { get; set; } = null!;

    /// <summary>
    /// Read from the provider on each render rather than stored, so the latest fields are used once
    /// OnDummySignatureFieldsChanged triggers a render.
    /// </summary>
    [Required]
    public DummySignatureFields DummySignatureFields => DummySignatureFieldsProvider.Value;

    [Parameter]
    [Required]
    public IReadOnlyCollection<StockTemplateDto> StockTemplates { get; set; } = null!;

    [Parameter]
    [Required]
    public IReadOnlyCollection<CustomTemplateDto> OrganizationTemplates { get; set; } = null!;

    /// <summary>
    /// Every available template, narrowed to the ones matching the search expression in the
    /// template's name or description.
    /// </summary>
    protected IReadOnlyCollection<TemplateDto> Templates
    {
        get
        {
            // Tokenized once per evaluation and reused for every template.
            var searchTokens = SearchTokens.Tokenize(SearchExpression);

            // Union keeps the order personal, organization, then stock, and drops any template
            // equal to one already seen; the result is materialized so paging gets a counted
            // array.
            return Enumerable.Empty<TemplateDto>()
                .Union(PersonalTemplates).Union(OrganizationTemplates).Union(StockTemplates)
                .Where(t => MatchesSearchTokens(t, searchTokens))
                .ToArray();
        }
    }

    /// <summary>
    /// Clears the search expression, showing every available template again.
    /// </summary>
    protected void ClearSearchExpression()
    {
        // Goes through the setter, so clearing a non-empty expression also resets PageIndex to 0.
        SearchExpression = string.Empty;
    }

    /// <summary>
    /// Moves to the page at the given zero-based index.
    /// </summary>
    protected void GoToPage(int pageIndex)
    {
        // No range check here; the pager only offers indexes from 0 to PageCount - 1, and its
        // previous and next buttons are disabled at the ends.
        PageIndex = pageIndex;
    }

    /// <summary>
    /// Name and description are joined with a space, so tokens match against either field.
    /// </summary>
    private static bool MatchesSearchTokens(TemplateDto template, string[] searchTokens) =>
        SearchTokens.Matches($"{template.Name} {template.Description}", searchTokens);

    /// <summary>
    /// Stock templates are labeled first; a custom template's OwnerId is looked up as a person,
    /// then as an organization, and "Unknown" covers both misses and any other TemplateDto subtype.
    /// </summary>
    private MarkupString OwnershipMessageFor(TemplateDto template)
    {
        if (template is StockTemplateDto)
            return (MarkupString)"Stock template";

        if (template is not CustomTemplateDto customTemplate)
            return (MarkupString)"Unknown";

        var person = PersonStateStore.Person(customTemplate.OwnerId);

        // Names are HTML-encoded because the result is a MarkupString rendered as raw HTML; a name
        // containing < or & shows as text instead of becoming markup.
        if (person is not null)
            return (MarkupString)$"Managed by <strong>{WebUtility.HtmlEncode(person.GivenName)} {WebUtility.HtmlEncode(person.FamilyName)}</strong>.";

        var organization = OrganizationsStateStore.Organization(customTemplate.OwnerId);

        if (organization is not null)
            return (MarkupString)$"Managed by <strong>{WebUtility.HtmlEncode(organization.Name)}</strong>.";

        return (MarkupString)"Unknown";
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Allow for initial population of the expression, for instance when mirroring the search
        // in the URL.
        _searchExpression = InitialSearchExpression ?? string.Empty;

        // Re-render whenever the dummy fields change; the second lambda removes the handler the
        // first one adds.
        DoNowThen.UndoOnDispose(
            () => DummySignatureFieldsProvider.ValueChanged += OnDummySignatureFieldsChanged,
            () => DummySignatureFieldsProvider.ValueChanged -= OnDummySignatureFieldsChanged);
    }

    private void OnDummySignatureFieldsChanged(DummySignatureFields fields)
    {
        StateHasChanged();
    }

    /// <summary>
    /// Sequence numbers 10 to 25 belong to BuildSearchInput, which renders inside the FormField
    /// here, so each call site keeps its own fixed numbers for the diff.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-sm-12");
        builder.OpenElement(4, "form");
        builder.AddAttribute(5, "class", "form-inline");
        builder.OpenComponent<FormField>(6);
        builder.AddComponentParameter(7, "Id", "search");
        builder.AddComponentParameter(8, "Label", "Search");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildSearchInput);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Computed each render from the freshly filtered Templates and the current PageIndex, so a
        // search change or page click takes effect on the next render.
        var currentPage = TemplatePaging.Page(Templates, PageIndex, PageSize);

        if (currentPage.PageCount > 1)
        {
            builder.OpenElement(26, "p");
            builder.AddAttribute(27, "class", "text-muted");
            builder.OpenElement(28, "small");
            builder.AddContent(29, "Showing ");
            builder.AddContent(30, currentPage.FirstItemNumber);
            builder.AddMarkupContent(31, "–");
            builder.AddContent(32, currentPage.LastItemNumber);
            builder.AddContent(33, " of ");
            builder.AddContent(34, currentPage.TotalCount);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "row row-cols-1 row-cols-xl-2");

        // Sequence numbers repeat for every card, so SetKey on template.Id lets the renderer match
        // cards by identity when filtering or paging changes which templates are shown.
        foreach (var template in currentPage.Items)
        {
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "col mb-3");
            builder.SetKey(template.Id);

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "card h-100");

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "card-header");
            builder.OpenElement(43, "small");
            builder.AddContent(44, OwnershipMessageFor(template));
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(45, "\n\n                ");

            builder.OpenComponent<SignaturePreview>(46);
            builder.AddComponentParameter(47, "Fields", DummySignatureFields.Fields);
            builder.AddComponentParameter(48, "TemplateHtml", template.Html);
            builder.CloseComponent();

            builder.AddMarkupContent(49, "\n\n                ");

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "card-body");
            builder.OpenElement(52, "h3");
            builder.AddAttribute(53, "class", "card-title");
            builder.AddContent(54, template.Name);
            builder.CloseElement();
            builder.AddMarkupContent(55, "\n                    ");
            builder.OpenElement(56, "p");
            builder.AddAttribute(57, "class", "card-text");
            builder.AddContent(58, template.Description);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(59, "\n                ");

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "card-footer d-flex flex-wrap row-gap-1");

            // The badge appears only when the store returns a non-null status for this template;
            // Bootstrap's order-last and ms-auto push it to the right end after the links.
            if (TemplatesStateStore.OutsideItsWindowButAvailable(template) is { } windowStatus)
            {
                builder.OpenElement(62, "span");
                builder.AddAttribute(63, "class", "badge rounded-pill bg-warning text-dark ms-auto order-last");
                builder.AddContent(64, windowStatus);
                builder.CloseElement();
            }

            if (LinksTemplate is not null)
                builder.AddContent(65, LinksTemplate(template));

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        if (currentPage.PageCount > 1)
        {
            builder.OpenElement(66, "nav");
            builder.AddAttribute(67, "aria-label", "Template pages");
            builder.OpenElement(68, "ul");
            builder.AddAttribute(69, "class", "pagination justify-content-center");

            builder.OpenElement(70, "li");
            // Disabled is set on both the list item, for styling, and the button; Blazor omits a
            // false disabled attribute, so the button stays clickable then.
            builder.AddAttribute(71, "class", "page-item " + (currentPage.HasPreviousPage ? "" : "disabled"));
            builder.OpenElement(72, "button");
            builder.AddAttribute(73, "type", "button");
            builder.AddAttribute(74, "class", "page-link");
            builder.AddAttribute(75, "disabled", !currentPage.HasPreviousPage);
            builder.AddAttribute(76, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(currentPage.PageIndex - 1)));
            builder.AddContent(77, "Previous");
            builder.CloseElement();
            builder.CloseElement();

            for (var i = 0; i < currentPage.PageCount; i++)
            {
                // Copy the loop variable: a for loop shares one i across iterations, so without
                // the copy every button would capture the final value, PageCount, and navigate
                // past the end.
                var pageIndex = i;

                builder.OpenElement(78, "li");
                builder.AddAttribute(79, "class", "page-item " + (pageIndex == currentPage.PageIndex ? "active" : ""));
                builder.OpenElement(80, "button");
                builder.AddAttribute(81, "type", "button");
                builder.AddAttribute(82, "class", "page-link");
                builder.AddAttribute(83, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(pageIndex)));
                // Labels are one-based: page index 0 shows as 1.
                builder.AddContent(84, pageIndex + 1);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(85, "li");
            builder.AddAttribute(86, "class", "page-item " + (currentPage.HasNextPage ? "" : "disabled"));
            builder.OpenElement(87, "button");
            builder.AddAttribute(88, "type", "button");
            builder.AddAttribute(89, "class", "page-link");
            builder.AddAttribute(90, "disabled", !currentPage.HasNextPage);
            builder.AddAttribute(91, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(currentPage.PageIndex + 1)));
            builder.AddContent(92, "Next");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }

    private void BuildSearchInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "input-group");

        builder.OpenElement(12, "input");
        builder.AddAttribute(13, "id", "search");
        builder.AddAttribute(14, "type", "text");
        builder.AddAttribute(15, "autocorrect", "off");
        builder.AddAttribute(16, "autocapitalize", "none");
        builder.AddAttribute(17, "class", "form-control");
        // The value and oninput pair forms a two-way binding that writes SearchExpression on every
        // keystroke rather than on change.
        builder.AddAttribute(18, "value", BindConverter.FormatValue(SearchExpression));
        builder.AddAttribute(19, "oninput",
            EventCallback.Factory.CreateBinder(this, value => SearchExpression = value, SearchExpression));
        // Marks value as updated by the input event, so the renderer records the typed text as the
        // element's current value and later diffs compare against it.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();

        // A whitespace-only expression gets no clear button even though SearchExpression is not
        // empty.
        if (!string.IsNullOrWhiteSpace(SearchExpression))
        {
            builder.OpenElement(20, "button");
            builder.AddAttribute(21, "type", "button");
            builder.AddAttribute(22, "class", "btn btn-outline-secondary");
            builder.AddAttribute(23, "aria-label", "Clear search");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSearchExpression));
            builder.AddMarkupContent(25, "<i class=\"bi-x-circle\"></i>");
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
