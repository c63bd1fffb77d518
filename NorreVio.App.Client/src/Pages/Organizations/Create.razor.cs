/*
 * Creates a new organisation from a form and then opens its member list. The page hands a model
 * built over its own OrganizationCreateDto to the shared OrganizationEditor, and it adds a
 * template picker as extra form content. On valid submit it sends a create command holding that
 * DTO and the chosen default template id. The id in the response drives navigation to the new
 * organisation's members in list view; an exception instead shows an error alert. The logged-in
 * person is passed as the only administrator.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Templates;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages.Organizations.Members;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace NorreVio.App.Client.Pages.Organizations;

[Route("organizations/create")]
[Authorize]
[Layout(typeof(MainLayout))]
public class Create : ComponentWithModel<OrganizationCreateModel>
{
    [Inject]
    protected IApiClient ApiClient { get; set; } = null!;
    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;
    [Inject]
    protected TemplatesStateStore TemplatesStateStore { get; set; } = null!;
    [Inject]
    protected IAlertCollection AlertCollection { get; set; } = null!;
    [Inject]
    protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = null!;
    
    private Busy Busy { get; } = new();
    /// <summary>
    /// Shared by TryCreateModel and HandleValidSubmit: the model is constructed around this
    /// instance, and the same instance is the one sent in the command.
    /// </summary>
    private readonly OrganizationCreateDto _organizationCreateDto = new();

    [Required]
    public IReadOnlyCollection<PersonReadDto> Administrators => new[] { LoggedInPersonStateStore.LoggedInPerson };
    
    /// <summary>
    /// Initialised empty and never assigned, so the dropdown's personal and organisation groups
    /// have no entries and only stock templates can be chosen.
    /// </summary>
    private IReadOnlyCollection<CustomTemplateDto> PersonalTemplates { get; } = Array.Empty<CustomTemplateDto>();
    private IReadOnlyCollection<CustomTemplateDto> OrganizationTemplates { get; } = Array.Empty<CustomTemplateDto>();
    private IReadOnlyCollection<StockTemplateDto> StockTemplates => TemplatesStateStore.StockTemplates;

    protected override OrganizationCreateModel TryCreateModel() => new(_organizationCreateDto);

    private async Task HandleValidSubmit()
    {
        using var _ = Busy.Start("Creating organization...");

        try
        {
            // The default template id is read from the model at submit time, so it holds whatever
            // the dropdown last wrote.
            var command = new CreateOrganizationCommandV1(_organizationCreateDto, Model.DefaultTemplateId);
            
            CreateOrganizationResponseV1 response = await ApiClient.Do(command, CancellationToken.None);
            
            // Uses the id returned by the API, not anything from the form, to build the member
            // list route in list view mode.
            NavigationManager.NavigateTo(new ListRoute(response.Id, ListRoute.ViewModes.List).RelativeUri.ToString());
        }
        catch (Exception ex)
        {
            // On failure the form keeps its values, so the user can change them and submit again.
            AlertCollection.Notify(Severity.Error, ex.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Create an organisation");
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n\n");

        builder.OpenComponent<OrganizationEditor>(3);
        builder.AddComponentParameter(4, "EditModel", Model);
        builder.AddComponentParameter(5, "OnValidSubmit", new Func<Task>(HandleValidSubmit));
        builder.AddComponentParameter(6, "SubmitButtonText", "Create organisation");
        builder.AddComponentParameter(7, "Administrators", Administrators);
        // The same Busy instance that HandleValidSubmit starts, so the editor can reflect the
        // create while it is in progress.
        builder.AddComponentParameter(8, "Busy", Busy);
        builder.AddComponentParameter(9, "ChildContent", new RenderFragment(field =>
        {
            field.OpenComponent<FormField>(10);
            field.AddComponentParameter(11, "Id", "defaultTemplate");
            field.AddComponentParameter(12, "Label", "Organization template");
            // Points validation messages at the model's DefaultTemplateId, the same property the
            // dropdown writes.
            field.AddComponentParameter(13, "ValidationFor", (Expression<Func<object>>)(() => Model.DefaultTemplateId));
            field.AddComponentParameter(14, "ChildContent", new RenderFragment(dropdown =>
            {
                dropdown.OpenComponent<TemplateDropdown>(15);
                dropdown.AddComponentParameter(16, "Id", "defaultTemplate");
                // Each collection is cast to IReadOnlyCollection<TemplateDto>, which interface
                // covariance allows, so all three groups match one parameter type.
                dropdown.AddComponentParameter(17, "PersonalTemplates", (IReadOnlyCollection<TemplateDto>)PersonalTemplates);
                dropdown.AddComponentParameter(18, "OrganizationTemplates", (IReadOnlyCollection<TemplateDto>)OrganizationTemplates);
                dropdown.AddComponentParameter(19, "StockTemplates", (IReadOnlyCollection<TemplateDto>)StockTemplates);
                dropdown.AddComponentParameter(20, "Value", Model.DefaultTemplateId);
                // Writes the picked id straight into the model; because this page is the
                // callback's receiver, it re-renders and the dropdown receives the new Value back.
                dropdown.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<Guid>(this, new Action<Guid>(value =>
                {
                    Model.DefaultTemplateId = value;
                })));
                dropdown.CloseComponent();
            }));
            field.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
