/*
 * Page for creating a custom template owned by the customer in the route, which may resolve to a
 * person or an organization. Each parameter set builds a fresh create command with placeholder
 * HTML and wraps it in CustomTemplateEditModel for TemplateEditor. On valid submit the command is
 * sent and the page navigates to the template list of whichever owner kind the stores resolved.
 * Matching person and organization change events re-render the page so the owner name stays
 * current.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Infrastructure.Forms;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Shared;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.Routes.Client.Pages;
using NorreVio.Common.Routes.Client.Pages.Templates;

namespace NorreVio.App.Client.Pages.Templates;

[Route("customer/{customerId:guid}/template/create")]
[Authorize]
// ReSharper disable once UnusedType.Global
public class Create : SafeComponentBase
{
    /// <summary>
    /// Created in OnParametersSet and sent as-is by HandleValidSubmit; Model wraps this same
    /// instance.
    /// </summary>
    private CreateCustomTemplateCommandV1 _command = null!;
    private CustomTemplateEditModel Model { get; set; } = null!;

    [Inject] protected SignatureStateStore SignatureStateStore { get; set; } = null!;
    [Inject] protected PersonStateStore PersonStateStore { get; set; } = null!;
    [Inject] protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;

    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected NavigationManager NavigationManager { get; set; } = null!;

    [Parameter]
    [Required]
    [NotDefault]
    public Guid CustomerId { get; set; }
    private PersonReadDto? Person => PersonStateStore.Person(CustomerId);

    private OrganizationReadDto? Organization => OrganizationsStateStore.Organization(CustomerId);

    /// <summary>
    /// Person wins over Organization when both resolve; while neither store has the customer the
    /// page shows "Loading...".
    /// </summary>
    private string CustomerName => Person?.DisplayName() ?? Organization?.Name ?? "Loading...";

    protected override void OnInitialized()
    {
        base.OnInitialized();
        this.DoNowThen.UndoOnDispose(
            () => PersonStateStore.PersonChanged += OnPersonChanged,
            () => PersonStateStore.PersonChanged -= OnPersonChanged);
        this.DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.OrganizationChanged += OnOrganizationChanged,
            () => OrganizationsStateStore.OrganizationChanged -= OnOrganizationChanged);
    }
    /// <summary>
    /// Either store may be the one holding this customer, so both change events are watched and
    /// filtered by id.
    /// </summary>
    private void OnPersonChanged(PersonReadDto person)
    {
        if (person.PersonId != CustomerId)
        {
            return;
        }
        StateHasChanged();
    }
    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        if (organization.Id != CustomerId)
        {
            return;
        }
        StateHasChanged();
    }
    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // The true argument lets Activator use a non-public parameterless constructor of the
        // command type.
        _command = (CreateCustomTemplateCommandV1)Activator.CreateInstance(typeof(CreateCustomTemplateCommandV1), true)!.AssertNotNull();
        // CustomerId goes into OrganizationId whichever kind of customer it turns out to be.
        _command.OrganizationId = CustomerId;
        // Starting HTML gives the editor and preview something to show; its fixed 560 by 184 box
        // is only a starting point the user replaces.
        _command.Html = @"<div style=""box-sizing: border-box; width: 560px; height: 184px; border: 1px solid black; padding: 16px; font-family: Arial, sans-serif;"">Placeholder text. Replace this with your own template HTML.</div>";
        // Runs on every parameter change, so a new CustomerId discards any unsaved edits along
        // with the old command.
        Model = new CustomTemplateEditModel(_command);
    }

    private async Task HandleValidSubmit()
    {
        await ApiClient.Do(_command);
        // Both checks run: if both stores resolved the customer, the organization list navigation
        // is issued after the person list one; if neither did, no navigation happens.
        if (Person is not null)
        {
            NavigationManager.NavigateTo(new ListRoute(Person.PersonId));
        }

        if (Organization is not null)
        {
            NavigationManager.NavigateTo(new Common.Routes.Client.Pages.Organizations.Templates.ListRoute(Organization.Id));
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Create a custom template");
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n\n");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "mb-3");
        builder.OpenElement(5, "p");
        builder.AddContent(6, "This template will be owned by ");
        builder.OpenElement(7, "strong");
        builder.AddContent(8, CustomerName);
        builder.CloseElement();
        builder.AddContent(9, ".");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(10, "\n\n");
        builder.OpenComponent<TemplateEditor>(11);
        builder.AddComponentParameter(12, "EditModel", Model);
        builder.AddComponentParameter(13, "OnValidSubmit", (Func<Task>)HandleValidSubmit);
        builder.AddComponentParameter(14, "SubmitButtonText", "Create custom template");
        builder.CloseComponent();
    }
}
