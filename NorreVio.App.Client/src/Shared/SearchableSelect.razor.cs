/*
 * A text-input combobox that filters Items by typed search tokens and lets the user pick one with
 * the mouse or the keyboard. Opening it resets the search. Refilter rebuilds the visible entries
 * with their group headings and selection flags, and _highlighted indexes into that list. Picking
 * an item closes the menu and only raises ValueChanged; the shown selection changes once the
 * parent passes the new Value back in. After each render that moved the highlight, the highlighted
 * option is scrolled into view through JS interop.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Pages;
using NorreVio.App.Client.Services;

namespace NorreVio.App.Client.Shared;

public class SearchableSelect<TItem, TValue> : SafeComponentBase
{
    /// <summary>
    /// GroupHeading is set only on the first entry of each run of equal group keys, so a heading
    /// renders once above its group.
    /// </summary>
    private record Entry(TItem Item, string? GroupHeading, bool IsSelected);

    /// <summary>
    /// An index into _visible, where -1 means nothing is highlighted.
    /// </summary>
    private int _highlighted = -1;
    private string _search = string.Empty;
    private List<Entry> _visible = new();

    /// <summary>JS interop for scrolling the highlighted option into view; not a [Parameter] — DI-injected.</summary>
    [Inject]
    protected IJSRuntime JsRuntime { get; set; } = null!;

    [Parameter]
    [Required]
    public IReadOnlyCollection<TItem> Items { get; set; } = Array.Empty<TItem>();

    [Parameter]
    [Required]
    public Func<TItem, string> ItemText { get; set; } = null!;

    [Parameter]
    [Required]
    public Func<TItem, TValue?> ItemValue { get; set; } = null!;

    [Parameter]
    [Optional]
    public Func<TItem, string>? ItemSearchText { get; set; }

    [Parameter]
    [Optional]
    public Func<TItem, string>? GroupBy { get; set; }

    [Parameter]
    [Optional]
    public RenderFragment<TItem>? ItemTemplate { get; set; }

    [Parameter]
    [Required]
    public string Id { get; set; } = "searchable-select";

    [Parameter]
    [Required]
    public string Placeholder { get; set; } = "Select...";

    [Parameter]
    [Optional]
    public TValue? Value { get; set; }

    [Parameter]
    [Required]
    public EventCallback<TValue?> ValueChanged { get; set; }

    private string MenuId => Id + "-menu";

    private string OptionId(int index) => $"{Id}-option-{index}";

    private string SelectedText => Items.Where(IsSelected).Select(i => ItemText(i)).FirstOrDefault() ?? string.Empty;

    private bool IsSelected(TItem item) => EqualityComparer<TValue?>.Default.Equals(ItemValue(item), Value);

    private bool _open;

    /// <summary>
    /// Set whenever the highlight moves, and consumed by the next OnAfterRenderAsync, which needs
    /// the option to exist in the DOM before scrolling to it.
    /// </summary>
    private bool _scrollHighlightedIntoView;

    private void Open()
    {
        if (_open)
            return;
        _open     = true;
        _search   = string.Empty;
        Refilter();
        // The highlight starts on the currently selected item, or stays at -1 when the selection
        // is not among the visible entries.
        _highlighted = _visible.FindIndex(e => e.IsSelected);
        _scrollHighlightedIntoView = true;
    }

    private void Close()
    {
        _open = false;
    }

    private void OnInput(ChangeEventArgs e)
    {
        // Open does nothing if the menu is already open, so the search text set here is not
        // cleared by it.
        Open();
        _search      = e.Value as string ?? string.Empty;
        Refilter();
        // Typing always moves the highlight to the first match, so Enter picks the top result.
        _highlighted = _visible.Count > 0 ? 0 : -1;
        _scrollHighlightedIntoView = true;
    }

    private async Task OnKeyDown(KeyboardEventArgs e)
    {
        switch (e.Key)
        {
            // While the menu is closed, an arrow key only opens it and leaves the highlight on the
            // selected item.
            case "ArrowDown":
                if (!_open)
                    Open();
                else
                    MoveHighlight(1);
                break;
            case "ArrowUp":
                if (!_open)
                    Open();
                else
                    MoveHighlight(-1);
                break;
            case "Enter":
                // The range check covers a highlight of -1 and an empty list of matches.
                if (_open && _highlighted >= 0 && _highlighted < _visible.Count)
                    await Select(_visible[_highlighted].Item);
                break;
            case "Escape":
                Close();
                break;
        }
    }

    private void MoveHighlight(int delta)
    {
        if (_visible.Count == 0)
            return;
        // Clamped so the highlight never wraps. From -1, both +1 and -1 land on 0, and at the last
        // index +1 stays put.
        _highlighted = Math.Clamp(_highlighted + delta, 0, _visible.Count - 1);
        _scrollHighlightedIntoView = true;
    }

    private async Task OnOptionMouseDown(MouseEventArgs e, TItem item)
    {
        // Left button only — right/middle mouse should not commit selection.
        if (e.Button != 0)
            return;

        await Select(item);
    }

    private async Task Select(TItem item)
    {
        Close();
        // Value is not assigned here. The parent is expected to bind ValueChanged and pass the new
        // value back in as a parameter.
        await ValueChanged.InvokeAsync(ItemValue(item));
    }

    private void Refilter()
    {
        string[] tokens = SearchTokens.Tokenize(_search);

        TItem[] matches = Items
            .Where(i => SearchTokens.Matches(ItemText(i) + " " + ItemSearchText?.Invoke(i), tokens))
            .ToArray();

        IEnumerable<KeyValuePair<string?, TItem>> groups;
        // LINQ GroupBy keeps keys in order of first appearance and items in their original order
        // within a key, so keys A, B, A become A, A, B, and equal keys end up adjacent.
        if (GroupBy is not null)
            groups = matches
                .Select(i => new KeyValuePair<string?, TItem>(GroupBy(i), i))
                .GroupBy(g => g.Key)
                .SelectMany(g => g)
                .ToArray();
        else
            groups = matches.Select(i => new KeyValuePair<string?, TItem>(null, i)).ToArray();

        string? currentHeading = null;
        _visible = new List<Entry>();
        foreach (KeyValuePair<string?, TItem> kv in groups)
        {
            // A heading is emitted only when the key changes from the previous entry. Null keys
            // never get one, so without GroupBy no headings appear.
            string? heading = kv.Key != currentHeading ? kv.Key : null;
            currentHeading = kv.Key;
            _visible.Add(new Entry(kv.Value, heading, IsSelected(kv.Value)));
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // While the menu is open, new Items or a new Value are re-filtered, so the matches and
        // selection flags stay current.
        if (_open)
            Refilter();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (!_scrollHighlightedIntoView)
            return;

        // The flag is cleared before the call, so each highlight move scrolls only once even if
        // more renders follow.
        _scrollHighlightedIntoView = false;
        if (_open && _highlighted >= 0)
            await JsRuntime.InvokeVoidAsync("window.SearchableSelect.scrollOptionIntoView", OptionId(_highlighted));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "position-relative");

        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "id", Id);
        builder.AddAttribute(4, "type", "text");
        builder.AddAttribute(5, "role", "combobox");
        builder.AddAttribute(6, "aria-expanded", _open ? "true" : "false");
        builder.AddAttribute(7, "aria-controls", MenuId);
        builder.AddAttribute(8, "aria-autocomplete", "list");
        // A null value makes the renderer omit the attribute when nothing is highlighted.
        builder.AddAttribute(9, "aria-activedescendant", _open && _highlighted >= 0 ? OptionId(_highlighted) : null);
        // The form attribute ties the input to the form with this id instead of its enclosing
        // form.
        builder.AddAttribute(10, "form", "searchable-select-no-form");
        builder.AddAttribute(11, "autocomplete", "off");
        builder.AddAttribute(12, "autocorrect", "off");
        builder.AddAttribute(13, "autocapitalize", "none");
        builder.AddAttribute(14, "class", "form-control");
        builder.AddAttribute(15, "placeholder", _open ? "Type to search..." : Placeholder);
        // While open, the box shows the search text; when closed, it shows the selected item's
        // text, or nothing if no item matches Value.
        builder.AddAttribute(16, "value", _open ? _search : SelectedText);
        builder.AddAttribute(17, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
        builder.AddAttribute(18, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, Open));
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Open));
        // Blurring closes the menu. Options are chosen on mousedown, before the blur would happen.
        builder.AddAttribute(20, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, Close));
        builder.AddAttribute(21, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
        builder.CloseElement();

        if (_open)
        {
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "id", MenuId);
            builder.AddAttribute(24, "role", "listbox");
            builder.AddAttribute(25, "class", "list-group position-absolute w-100 shadow searchable-select-menu");
            // Cancelling the mousedown default on the menu keeps focus in the input, so clicking
            // an option or heading does not blur and close the menu.
            builder.AddEventPreventDefaultAttribute(26, "onmousedown", true);

            if (!_visible.Any())
                builder.AddMarkupContent(27, "<div class=\"list-group-item text-muted\">No matches</div>");

            for (int index = 0; index < _visible.Count; index++)
            {
                int current = index;
                Entry entry = _visible[index];

                if (entry.GroupHeading is not null)
                {
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "list-group-item bg-light fw-bold small text-uppercase");
                    builder.SetKey("group-" + entry.GroupHeading);
                    builder.AddContent(30, entry.GroupHeading);
                    builder.CloseElement();
                }

                builder.OpenElement(31, "button");
                builder.AddAttribute(32, "type", "button");
                builder.AddAttribute(33, "id", OptionId(current));
                builder.AddAttribute(34, "role", "option");
                builder.AddAttribute(35, "aria-selected", entry.IsSelected ? "true" : "false");
                // A tabindex of -1 keeps the options out of the tab order, so keyboard focus stays
                // in the input.
                builder.AddAttribute(36, "tabindex", "-1");
                builder.AddAttribute(37, "class",
                    "list-group-item list-group-item-action " + (current == _highlighted ? "active" : null) + " " +
                    (entry.IsSelected && current != _highlighted ? "fw-bold" : null));
                builder.AddAttribute(38, "onmousedown",
                    EventCallback.Factory.Create<MouseEventArgs>(this, e => OnOptionMouseDown(e, entry.Item)));
                // Options are keyed by position, so the key matches the element id built from the
                // same index.
                builder.SetKey("item-" + current);
                if (ItemTemplate is not null)
                    builder.AddContent(39, ItemTemplate(entry.Item));
                else
                    builder.AddContent(40, ItemText(entry.Item));
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
