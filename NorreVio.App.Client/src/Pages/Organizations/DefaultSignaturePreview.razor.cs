/*
 * Renders a preview of an organisation's default email signature, using the organisation supplied
 * by OrganizationProvider. Each render looks up the template among that organisation's custom
 * templates and the stock templates. The fields come from the organisation's own data with its
 * field defaults applied. A change to the organisation, or to a custom template it owns, triggers
 * a re-render, and both subscriptions are undone on disposal.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Templates;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Shared;
using NorreVio.Common.SignatureDataExtraction;
using NorreVio.Common.SignatureFields;

namespace NorreVio.App.Client.Pages.Organizations;

[Layout(typeof(OrganizationLayout))]
public class DefaultSignaturePreview : SafeComponentBase
{
    [Inject]
    protected ISignatureDtoDataExtractor SignatureDataExtractor { get; set; } = null!;
    [Inject]
    protected OrganizationProvider OrganizationProvider { get; set; } = null!;
    [Inject]
    protected TemplatesStateStore TemplatesStateStore { get; set; } = null!;
    
    private OrganizationReadDto Organization => OrganizationProvider.Value;
    private IReadOnlyCollection<CustomTemplateDto> OrganizationTemplates => TemplatesStateStore.ForOrganization(Organization.Id);
    private IReadOnlyCollection<StockTemplateDto> StockTemplates => TemplatesStateStore.AllStockTemplates;

    [Required]
    public TemplateDto Template => new TemplateDto[] {}
        .Union(OrganizationTemplates)
        .Union(StockTemplates)
        .Where(t => t.Id == Organization.DefaultTemplateId)
        .SingleOrDefault()!;

    /// <summary>
    /// The fields are extracted again on every render, so a changed organisation is shown without
    /// caching; the organisation's field defaults apply to them as they do to members' signatures.
    /// </summary>
    private IDictionary<string, string> Fields
    {
        get
        {
            var fields = FieldDefaultsResolver.Resolve(SignatureDataExtractor.ExtractFieldsFromOrganization(Organization), Organization.FieldDefaults);
            // Derived fields are added after defaults are resolved, into the same dictionary that
            // is returned.
            SignatureDataExtractor.AddDerivedFields(fields);
            return fields;
        }
    }
    
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each pair subscribes now and registers the matching unsubscription to run on disposal,
        // so neither the provider nor the store keeps calling a disposed page.
        DoNowThen
            .UndoOnDispose(
                () => OrganizationProvider.ValueChanged += OnOrganizationChanged,
                () => OrganizationProvider.ValueChanged -= OnOrganizationChanged);

        DoNowThen
            .UndoOnDispose(
                () => TemplatesStateStore.CustomTemplateChanged += OnCustomTemplateChanged,
                () => TemplatesStateStore.CustomTemplateChanged -= OnCustomTemplateChanged);
    }
    
    private void OnCustomTemplateChanged(CustomTemplateDto template)
    {
        // Changes to templates owned by anyone else leave the preview as it is.
        if (template.OwnerId != Organization.Id)
            return;

        StateHasChanged();
    }
    
    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SignaturePreview>(0);
        builder.AddComponentParameter(1, "TemplateHtml", Template.Html);
        builder.AddComponentParameter(2, "Fields", Fields);
        builder.AddComponentParameter(3, "UsePlaceholderPicture", false);
        builder.CloseComponent();
    }
}
