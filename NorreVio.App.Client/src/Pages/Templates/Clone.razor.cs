/*
 * Page that previews one customer's template and, on a button click, asks the API to clone it and
 * then opens the copy in the editor. The template comes from TemplatesStateStore by TemplateId and
 * is drawn with dummy field values. Store change events re-render the page only when they match
 * this page's ids, and clone failures become error alerts.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Services;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages;
using NorreVio.Common.Routes.Client.Pages.Templates;

namespace NorreVio.App.Client.Pages.Templates;

[Route("customers/{customerId:guid}/templates/{templateId:guid}/clone")]
[Authorize]
// ReSharper disable once UnusedType.Global
public class Clone : SafeComponentBase
{
    [Inject] protected IApiClient ApiClient { get; set; }
    [Inject] protected NavigationManager NavigationManager { get; set; }
    [Inject] protected TemplatesStateStore TemplatesStateStore { get; set; }
    [Inject] protected DummySignatureFieldsProvider DummySignatureFieldsProvider { get; set; }
    [Inject] protected PersonStateStore PersonStateStore { get; set; }
    [Inject] protected IAlertCollection AlertCollection { get; set; }
    /// <summary>
    /// Shared with the BusyButton below through its Busy parameter; this class only creates it and
    /// hands it over.
    /// </summary>
    private Busy Busy { get; } = new();
    private DummySignatureFields DummySignatureFields => this.DummySignatureFieldsProvider.Value;
    [Parameter]
    [Required]
    [NotDefault]
    public Guid CustomerId { get; set; }
    [Parameter]
    [Required]
    [NotDefault]
    public Guid TemplateId { get; set; }
    /// <summary>
    /// Looked up in the store on every access, so each render shows the store's current copy rather
    /// than one captured at initialization.
    /// </summary>
    [Required]
    public TemplateDto Template => this.TemplatesStateStore.Template(this.TemplateId);
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Each call pairs a subscription with the lambda that removes the same handler, so the
        // undo step detaches exactly what was attached.
        DoNowThen.UndoOnDispose(
            () => PersonStateStore.PersonChanged += OnPersonChanged,
            () => PersonStateStore.PersonChanged -= OnPersonChanged);
        DoNowThen.UndoOnDispose(
            () => TemplatesStateStore.CustomTemplateChanged += OnCustomTemplateChanged,
            () => TemplatesStateStore.CustomTemplateChanged -= OnCustomTemplateChanged);
    }
    /// <summary>
    /// The store raises this for any person, so the id check keeps other customers' updates from
    /// re-rendering this page.
    /// </summary>
    private void OnPersonChanged(NorreVio.Api.Contracts.Person.PersonReadDto person)
    {
        if (person.PersonId != CustomerId)
        {
            return;
        }
        StateHasChanged();
    }
    private void OnCustomTemplateChanged(NorreVio.Api.Contracts.Organizations.Templates.CustomTemplateDto template)
    {
        if (template.Id != TemplateId)
        {
            return;
        }
        StateHasChanged();
    }
    private async Task HandleValidSubmit()
    {
        try
        {
            CloneTemplateCommandV1 command = new(CustomerId, TemplateId);
            CloneTemplateResponseV1 response = await ApiClient.Do(command);
            // Falls back to the dashboard when the current URL has no RedirectUrl, e.g.
            // .../clone?RedirectUrl=/x passes /x on, while a bare .../clone passes the dashboard's
            // relative URI.
            Uri returnUri = NavigationManager.TryGetQueryParameter<Uri>("RedirectUrl") ?? new DashboardRoute().RelativeUri;
            // The edit page opens on the new template's id from the response, not on TemplateId,
            // and carries the return target along.
            NavigationManager.NavigateTo(new EditRoute(CustomerId, response.TemplateId) { RedirectUrl = returnUri }.RelativeUri);
        }
        catch (Exception e)
        {
            // Any failure from the API call or the navigation is shown as an error alert instead
            // of leaving the click handler.
            this.AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Clone a template");
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n\n");
        builder.AddMarkupContent(3, "<p>\n    The following template will be cloned:\n</p>\n\n");
        builder.OpenComponent<SignaturePreview>(4);
        builder.AddComponentParameter(5, "TemplateHtml", Template.Html);
        builder.AddComponentParameter(6, "Fields", DummySignatureFields.Fields);
        builder.CloseComponent();
        builder.AddMarkupContent(7, "\n\n");
        builder.OpenComponent<BlockButtons>(8);
        // The button is built inside a RenderFragment passed as BlockButtons' Right parameter; its
        // sequence numbers continue from 10 so every frame here has a distinct constant number for
        // diffing.
        builder.AddAttribute(9, "Right", (RenderFragment)(right =>
        {
            right.OpenComponent<BusyButton>(10);
            right.AddComponentParameter(11, "Busy", Busy);
            right.AddComponentParameter(12, "role", "button");
            right.AddComponentParameter(13, "type", "button");
            right.AddComponentParameter(14, "class", "btn btn-primary");
            right.AddComponentParameter(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleValidSubmit));
            right.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, "Clone this template")));
            right.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
