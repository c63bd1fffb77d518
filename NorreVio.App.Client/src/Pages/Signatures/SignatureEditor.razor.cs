/*
 * Backs a Blazor form that edits a signature: the user picks one of the person's email addresses,
 * chooses a template, fills in fields and sees a preview. The template lists on offer depend on
 * the chosen address, and an organisation-owned address whose organisation has a default template
 * offers only that template. Moving a saved personal signature to an organisation address first
 * asks for confirmation in a modal and may switch to the organisation's default template, which
 * going back to the original address can undo. Store events from the person, template and
 * organisation stores trigger re-renders, and submitting is refused while the chosen template is
 * unavailable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.FieldDefaults;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.SignatureDataExtraction;
using NorreVio.Common.SignatureFields;

namespace NorreVio.App.Client.Pages.Signatures;

public partial class SignatureEditor : SafeComponentBase
{
    /// <summary>
    /// Set once, from EditModel, for an existing signature; it stays null for a new one, so every
    /// address is selectable and no move confirmation is shown.
    /// </summary>
    private Guid? _originalEmailAddressId;

    /// <summary>
    /// Template in use before the first confirmed move to an organisation address; cleared once the
    /// user returns to the original address.
    /// </summary>
    private Guid? _templateBeforeMove;
    /// <summary>
    /// Template that the move put in place; it is reverted only if EditModel still uses it, so a
    /// template the user picked after the move is kept.
    /// </summary>
    private Guid? _templateAdoptedByMove;

    private const string UnavailableTemplateMessage = "This signature uses a template which is no longer available. Please choose a different template before saving.";

    [Inject]
    protected TemplatesStateStore TemplatesStateStore { get; set; }

    [Inject]
    protected PersonProvider PersonProvider { get; set; }

    [Inject]
    protected OrganizationsStateStore OrganizationsStateStore { get; set; }

    [Inject]
    protected IModalService Modal { get; set; }

    [Inject]
    protected IAlertCollection AlertCollection { get; set; }

    [Inject]
    protected ISignatureDtoDataExtractor SignatureDtoDataExtractor { get; set; }

    [Parameter]
    [Required]
    public SignatureUpdateDto EditModel { get; set; }

    [Parameter]
    [Required]
    public string SubmitButtonText { get; set; }

    [Parameter]
    [Required]
    public EventCallback<SignatureUpdateDto> OnValidSubmit { get; set; }

    [Parameter]
    [Optional]
    public bool IsExistingSignature { get; set; }

    [Required]
    public PersonReadDto Person => PersonProvider.Value;

    [Required]
    public EmailAddressDto[] EmailAddresses => Person?.EmailAddresses;

    /// <summary>
    /// Null while the person or their addresses are not loaded, or when no address matches
    /// EditModel.EmailAddressId.
    /// </summary>
    [Required]
    public EmailAddressDto EmailAddress =>
        EmailAddresses?.Where(ea => ea.Id == EditModel.EmailAddressId).FirstOrDefault();

    [Required]
    public TemplateDto SelectedTemplate
    {
        get
        {
            // An organisation's own templates load only when asked for, so they are asked for here.
            if (EmailAddress is { } emailAddress && IsOrganizationOwned(emailAddress)) TemplatesStateStore.BumpOrganization(emailAddress.OwnedBy);
            return TemplatesStateStore.Template(EditModel.TemplateId);
        }
    }

    /// <summary>
    /// Null for a personal address, for an organisation not in the store, or when its default
    /// template is not in the store; when non-null, the personal and stock lists are emptied and
    /// the organisation list holds just this template.
    /// </summary>
    private TemplateDto OrganizationsDefaultTemplate =>
        EmailAddress is { } emailAddress && IsOrganizationOwned(emailAddress)
            ? OrganizationsStateStore.Organization(emailAddress.OwnedBy) is { } organization
                ? TemplatesStateStore.Template(organization.DefaultTemplateId)
                : null
            : null;

    private IReadOnlyCollection<CustomTemplateDto> PersonalTemplates =>
        OrganizationsDefaultTemplate is not null
            ? new CustomTemplateDto[] { }
            : TemplatesStateStore.ForPerson(Person.PersonId);

    private IReadOnlyCollection<StockTemplateDto> StockTemplates =>
        OrganizationsDefaultTemplate is not null
            ? new StockTemplateDto[] { }
            : TemplatesStateStore.AvailableStockTemplates(EditModel.TemplateId);

    private IReadOnlyCollection<TemplateDto> TemplatesOfTheOrganization =>
        OrganizationsDefaultTemplate is { } template
            ? new[] { template }
            : OrganizationTemplates;

    private bool IsTemplateUnavailable =>
        !TemplatesStateStore.IsAvailable(EditModel.TemplateId);

    /// <summary>
    /// Empty when no address is chosen or the address belongs to the person.
    /// </summary>
    private IReadOnlyCollection<CustomTemplateDto> OrganizationTemplates =>
        EmailAddress is { } emailAddress
            ? emailAddress.OwnedBy == Person?.PersonId
                ? new CustomTemplateDto[] { }
                : TemplatesStateStore.ForOrganization(EmailAddress.OwnedBy)
            : new CustomTemplateDto[] { };

    private EmailAddressDto OriginalEmailAddress =>
        EmailAddresses?.SingleOrDefault(ea => ea.Id == _originalEmailAddressId);

    /// <summary>
    /// While Person is null, the owner is compared against null, so an address with an owner counts
    /// as organisation-owned.
    /// </summary>
    private bool IsOrganizationOwned(EmailAddressDto emailAddress) =>
        emailAddress.OwnedBy != Person?.PersonId;

    private IEnumerable<EmailAddressDto> SelectableEmailAddresses
    {
        get
        {
            // Addresses not loaded yet give an empty list rather than null.
            if (EmailAddresses is null) return [];
            // A new signature may use any of the person's addresses.
            if (_originalEmailAddressId is null) return EmailAddresses;

            // An existing signature keeps its own address, and a personal one may also move to
            // organisation addresses whose organisation is loaded. Example: original personal A,
            // organisation address B (organisation loaded) and C (not loaded) yield A and B; an
            // organisation-owned original yields only itself.
            var isPersonal = OriginalEmailAddress is { } original && !IsOrganizationOwned(original);
            return EmailAddresses
                .Where(ea => ea.Id == _originalEmailAddressId ||
                             (isPersonal &&
                              IsOrganizationOwned(ea) &&
                              OrganizationsStateStore.Organization(ea.OwnedBy) is not null))
                .ToArray();
        }
    }

    private async Task OnEmailAddressSelected(ChangeEventArgs e)
    {
        // Values that are not a GUID are ignored.
        if (!Guid.TryParse(e.Value as string, out var parsed)) return;
        var emailAddress = SelectableEmailAddresses.SingleOrDefault(ea => ea.Id == parsed);
        // Addresses that are not selectable, or that are already chosen, leave the model
        // untouched.
        if (emailAddress is null || emailAddress.Id == EditModel.EmailAddressId) return;

        // Confirmation is needed only for moving from a personal original to an organisation
        // address; for a new signature OriginalEmailAddress is null, so this branch is skipped.
        if (OriginalEmailAddress is { } original &&
            !IsOrganizationOwned(original) &&
            IsOrganizationOwned(emailAddress))
        {
            // Non-null here because SelectableEmailAddresses only offers organisation addresses
            // whose organisation is in the store.
            var organization = OrganizationsStateStore.Organization(emailAddress.OwnedBy);
            var defaultTemplate = TemplatesStateStore.Template(organization.DefaultTemplateId);
            var modalParameters = new ModalParameters();
            modalParameters.Add(nameof(MoveSignatureToOrganizationConfirmationModal.OrganizationName), organization.Name);
            modalParameters.Add(nameof(MoveSignatureToOrganizationConfirmationModal.EmailAddress), emailAddress.Address);
            modalParameters.Add(nameof(MoveSignatureToOrganizationConfirmationModal.DefaultTemplateName), defaultTemplate?.Name);
            modalParameters.Add(
                nameof(MoveSignatureToOrganizationConfirmationModal.DefaultTemplateIsAvailable),
                defaultTemplate is not null && TemplatesStateStore.IsAvailable(defaultTemplate.Id));

            var modalResult = await Modal.Show<MoveSignatureToOrganizationConfirmationModal>(
                    "Move this signature to an organisation?",
                    modalParameters)
                .Result;

            if (modalResult.Cancelled)
            {
                // On cancel, a fresh select key and a re-render are produced and EditModel is not
                // changed, so the address and template stay as they were.
                _emailAddressSelectKey = Guid.NewGuid();
                StateHasChanged();
                return;
            }

            // If the default template is missing or unavailable, the move still goes ahead but the
            // current template is kept.
            if (defaultTemplate is not null && TemplatesStateStore.IsAvailable(defaultTemplate.Id))
            {
                // Both the template from before the first move and the one chosen by this move are
                // remembered. If the user later goes back to the original address, the choice can
                // be undone.
                _templateBeforeMove ??= EditModel.TemplateId;
                _templateAdoptedByMove = defaultTemplate.Id;
                EditModel.TemplateId = defaultTemplate.Id;
            }
        }
        else if (emailAddress.Id == _originalEmailAddressId &&
                 _templateBeforeMove is { } originalTemplate)
        {
            // Example: the signature used T1 and the move adopted D; coming back restores T1, but
            // if the user had switched to T2 after the move, T2 stays. Both remembered ids are
            // cleared either way.
            if (EditModel.TemplateId == _templateAdoptedByMove)
            {
                EditModel.TemplateId = _templateBeforeMove.Value;
            }

            _templateBeforeMove = null;
            _templateAdoptedByMove = null;
        }

        // Every accepted selection, confirmed or not, updates both the id and the EmailAddress
        // field so they match.
        EditModel.EmailAddressId = emailAddress.Id;
        EditModel.Fields["EmailAddress"] = emailAddress.Address;
    }

    private OrganizationReadDto ManagingOrganization =>
        EmailAddress is { } emailAddress &&
        emailAddress.OwnedBy != Person?.PersonId
            ? OrganizationsStateStore.Organization(emailAddress.OwnedBy)
            : null;

    /// <summary>
    /// Null when the address is personal, the organisation is not loaded, or it has no default for
    /// this key.
    /// </summary>
    private FieldDefaultDto OrganizationFieldDefault(string key) =>
        ManagingOrganization?.FieldDefaults?.SingleOrDefault(fd => fd.Key == key);

    private IDictionary<string, string> PreviewFields
    {
        get
        {
            // A copy, so the preview's resolved and derived values never reach EditModel.Fields.
            var fields = new Dictionary<string, string>(EditModel.Fields);

            var fieldDefaults = ManagingOrganization?.FieldDefaults;
            if (fieldDefaults is not null)
            {
                // The organisation's field defaults are applied before derived fields, so derived
                // fields see the resolved values.
                fields = new Dictionary<string, string>(FieldDefaultsResolver.Resolve(fields, fieldDefaults));
            }

            SignatureDtoDataExtractor.AddDerivedFields(fields);
            return fields;
        }
    }

    /// <summary>
    /// Only editable built-in fields are shown, grouped and ordered by the FieldGroup enum value.
    /// </summary>
    private static IEnumerable<IGrouping<FieldGroup, FieldMetadata>> FieldGroups =>
        FieldMetadata.BuiltInFields
            .Where(f => f.IsEditable)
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
        _ => "Other",
    };

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Captured only on the first parameter set, so later renders after the address changes do
        // not move the original.
        if (_originalEmailAddressId is null && IsExistingSignature)
        {
            _originalEmailAddressId = EditModel.EmailAddressId;
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each subscription is paired with its removal through DoNowThen.UndoOnDispose.
        DoNowThen
            .UndoOnDispose(
                () => PersonProvider.ValueChanged += OnPersonChanged,
                () => PersonProvider.ValueChanged -= OnPersonChanged
            );

        DoNowThen
            .UndoOnDispose(
                () => TemplatesStateStore.CustomTemplateChanged += OnCustomTemplateChanged,
                () => TemplatesStateStore.CustomTemplateChanged -= OnCustomTemplateChanged
            );

        DoNowThen
            .UndoOnDispose(
                () => OrganizationsStateStore.OrganizationChanged += OnOrganizationChanged,
                () => OrganizationsStateStore.OrganizationChanged -= OnOrganizationChanged
            );
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        // Changes to organisations other than the chosen address's owner are ignored.
        if (organization.Id != EmailAddress?.OwnedBy) return;
        StateHasChanged();
    }

    private void OnPersonChanged(PersonReadDto person)
    {
        StateHasChanged();
    }

    private void OnCustomTemplateChanged(CustomTemplateDto template)
    {
        // Changes to the person's own custom templates, to those of the address's organisation
        // and to the template shown cause a re-render.
        if (template.OwnerId != Person?.PersonId && template.OwnerId != EmailAddress?.OwnedBy && template.Id != EditModel.TemplateId) return;
        StateHasChanged();
    }

    /// <summary>
    /// Keys in EditModel.Fields that are not built-in field names are shown as plain text fields in
    /// the Other group, with the key passed as both the first and second argument.
    /// </summary>
    private IEnumerable<FieldMetadata> CustomFields()
    {
        var builtInNames = FieldMetadata.BuiltInFields.Select(f => f.Name).ToArray();
        return EditModel.Fields.Keys
            .Except(builtInNames)
            .Select(k => new FieldMetadata(
                k,
                k,
                string.Empty,
                true,
                "text",
                AutoCorrect.On,
                AutoCapitalize.Off,
                SpellCheck.True,
                FieldGroup.Other))
            .ToArray();
    }

    private string SafeValue(string key)
    {
        // A missing key or a null value both give an empty string.
        return EditModel.Fields.GetValueOrDefault(key) ?? string.Empty;
    }

    private Guid _emailAddressSelectKey = Guid.NewGuid();

    private async Task HandleValidSubmit()
    {
        // Checked before the busy state starts, so an unavailable template only raises an error
        // alert.
        if (IsTemplateUnavailable)
        {
            AlertCollection.Notify(Severity.Error, UnavailableTemplateMessage);
            return;
        }

        // The using block ends the busy state even when the callback throws.
        using (Busy.Start(""))
        {
            try
            {
                await OnValidSubmit.InvokeAsync(EditModel);
            }
            catch (Exception e)
            {
                // Failures from the parent's callback become an error alert instead of propagating
                // out of the form.
                AlertCollection.Notify(Severity.Error, e.Message);
            }
        }
    }

    private Busy Busy { get; } = new Busy();
}
