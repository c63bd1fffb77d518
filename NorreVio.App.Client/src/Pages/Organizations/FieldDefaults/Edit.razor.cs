/*
 * Edits an organization's per-field defaults, with rows loaded from the organization held by the
 * injected provider. Rows load when parameters are set and whenever the provider raises
 * ValueChanged, but once the user edits anything the dirty flag stops reloads from overwriting
 * their input. SetValue and SetMode create rows on demand. A valid submit sends the kept rows as
 * one update command, and only success clears the dirty flag.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.FieldDefaults;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.Common.Routes.Client.Pages.Organizations;
using NorreVio.Common.SignatureFields;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Organizations.FieldDefaults;

[Route("organizations/{organizationId:guid}/field-defaults")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public partial class Edit: SafeComponentBase
{
    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;
    [Inject] protected OrganizationProvider OrganizationProvider { get; set; } = null!;

    [Parameter, Required, NotDefault] public Guid OrganizationId { get; set; }

    [Required] public OrganizationReadDto Organization => OrganizationProvider.Value;

    /// <summary>
    /// Set by every edit and cleared only after a successful save; while true, LoadRows leaves Rows
    /// untouched.
    /// </summary>
    private bool _isDirty;
    /// <summary>
    /// Keyed by field name; LoadRows replaces the whole dictionary rather than updating rows in
    /// place.
    /// </summary>
    private Dictionary<string, Row> Rows { get; set; } = new();
    private Busy Busy { get; } = new();

    /// <summary>
    /// Only overridable built-in fields are listed, grouped by FieldGroup and ordered by the enum's
    /// values; being a property, it is rebuilt on each access.
    /// </summary>
    private static IEnumerable<IGrouping<FieldGroup, FieldMetadata>> FieldGroups =>
        FieldMetadata.BuiltInFields
            .Where(f => FieldDefaultsResolver.IsOverridable(f.Name))
            .GroupBy(f => f.Group)
            .OrderBy(g => g.Key);

    private static string GroupHeading(FieldGroup group) => group switch
    {
        FieldGroup.Name => "Name",
        FieldGroup.Role => "Role",
        FieldGroup.Contact => "Contact details",
        FieldGroup.Branding => "Branding",
        FieldGroup.Social => "Social networks",
        FieldGroup.Footer => "Footer",
        _ => "Other"
    };

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The handler is removed on dispose, so the provider stops calling this page once it is
        // gone.
        DoNowThen.UndoOnDispose(
            () => OrganizationProvider.ValueChanged += OnOrganizationChanged,
            () => OrganizationProvider.ValueChanged -= OnOrganizationChanged);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        LoadRows();
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        LoadRows();
        // LoadRows alone does not re-render, so the page is asked to show the refreshed rows.
        StateHasChanged();
    }

    // Loads each field's saved default into the rows the user is editing, but never once
    // they have started changing anything.
    private void LoadRows()
    {
        if (_isDirty)
        {
            return;
        }

        // With no organization or no saved defaults, the current rows are kept as they are.
        if (Organization?.FieldDefaults is null)
        {
            return;
        }

        // Null saved values become empty strings; ToDictionary throws if two defaults share a key.
        Rows = Organization.FieldDefaults
            .ToDictionary(
                fd => fd.Key,
                fd => new Row { Value = fd.Value ?? string.Empty, Mode = fd.Mode });
    }

    private Row RowFor(string key)
    {
        // Creating rows on demand lets fields that have no saved default still be edited.
        if (!Rows.TryGetValue(key, out var row))
        {
            row = new Row();
            Rows[key] = row;
        }

        return row;
    }

    private void SetValue(string key, string value)
    {
        _isDirty = true;
        RowFor(key).Value = value;
    }

    private void SetMode(string key, FieldDefaultMode mode)
    {
        _isDirty = true;
        var row = RowFor(key);
        row.Mode = mode;
        // A disabled field carries no value, so its text is dropped.
        if (mode == FieldDefaultMode.Disabled)
        {
            row.Value = string.Empty;
        }
    }

    private async Task HandleValidSubmit()
    {
        using var _ = Busy.Start("Saving field defaults...");
        try
        {
            // A row is sent if it is Disabled (with an empty value) or has non-blank text
            // (trimmed); for example, a non-disabled row holding only spaces is left out. Sorting
            // by key gives a stable order.
            var defaults = Rows
                .Where(kvp => kvp.Value.Mode == FieldDefaultMode.Disabled || !string.IsNullOrWhiteSpace(kvp.Value.Value))
                .OrderBy(kvp => kvp.Key)
                .Select(kvp => new FieldDefaultDto(
                    kvp.Key,
                    kvp.Value.Mode == FieldDefaultMode.Disabled ? string.Empty : kvp.Value.Value.Trim(),
                    kvp.Value.Mode))
                .ToArray();

            var command = new UpdateOrganizationFieldDefaultsCommandV1(OrganizationId, defaults);
            await ApiClient.Do(command, CancellationToken.None);

            // On failure this line is skipped, so the dirty flag stays set and unsaved edits
            // survive a provider refresh.
            _isDirty = false;
            AlertCollection.Notify(
                Severity.Information,
                "Field defaults saved. Your members' signatures are being updated.");
        }
        catch (Exception e)
        {
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    private class Row
    {
        public string Value { get; set; } = string.Empty;
        /// <summary>
        /// New rows start with the enum's zero value.
        /// </summary>
        public FieldDefaultMode Mode { get; set; }
    }
}
