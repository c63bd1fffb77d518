/*
 * Renders the page where a user enters a domain name and asks the API to claim it for the current
 * organization, showing the CNAME record that must exist first. One ClaimDomainNameCommandV1
 * instance is the form model. OnInitialized stamps it with the organization's id, and the text
 * input writes DnsDomain on every keystroke. Each re-render rebuilds the instructions, record
 * preview and manual links from that same command. Only a command that passes the form's
 * data-annotation validation reaches HandleValidSubmit, which sends it and moves to the domain
 * list, or shows the API's user-facing error and stays.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.DomainNames;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Shared;
using NorreVio.Api.Contracts.Validation;
using NorreVio.Common.Routes.App.KnowledgeBase.DomainNames;
using NorreVio.Common.Routes.Client.Pages.Organizations.DomainNames;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components.Forms;

namespace NorreVio.App.Client.Pages.Organizations.DomainNames;

[Route("organizations/{organizationId:guid}/domain-names/claim")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public class Claim : SafeComponentBase
{
    [Inject]
    protected ClientAppSettings ClientAppSettings { get; set; } = null!;

    [Inject]
    protected IApiClient ApiClient { get; set; } = null!;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    protected IAlertCollection AlertCollection { get; set; } = null!;

    [Inject]
    protected OrganizationProvider OrganizationProvider { get; set; } = null!;

    [Parameter]
    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    /// <summary>
    /// The form model and the request body are the same object, so what the validator checks is
    /// exactly what is sent; its id stays Guid.Empty until OnInitialized copies in the
    /// organization's id.
    /// </summary>
    private readonly ClaimDomainNameCommandV1 _command = new(Guid.Empty, string.Empty);
    [Required]
    public OrganizationReadDto Organization => OrganizationProvider.Value;

    private string _hostingDomain = string.Empty;
    private Busy Busy { get; } = new();

    /// <summary>
    /// Recomputed on every render, so it follows the input as the user types; e.g. DnsDomain
    /// example.com, id 1111… and hosting domain app.example.net give signatures.example.com CNAME
    /// 1111….app.example.net.
    /// </summary>
    private string ZoneFileEntry => $"signatures.{_command.DnsDomain} CNAME {CnameRecord}";
    /// <summary>
    /// Does not depend on DnsDomain, so it is complete even before anything is typed; the trailing
    /// dot keeps the target fully qualified when pasted into a zone file.
    /// </summary>
    private string CnameRecord => $"{_command.OrganizationId}.{_hostingDomain}.";

    protected override void OnInitialized()
    {
        _hostingDomain = ClientAppSettings.HostingDomain;
        _command.OrganizationId = Organization.Id;
    }

    private async Task HandleValidSubmit()
    {
        // The Busy scope is disposed when the method returns, whether it navigated, showed an
        // alert or let another exception escape, so the submit button's busy state ends in every
        // case.
        using var _ = Busy.Start("Verifying ownership...");

        try
        {
            await ApiClient.Do(_command);
            NavigationManager.NavigateTo(new ListRoute(OrganizationId).RelativeUri.ToString());
        }
        catch (UserErrorApiClientException e)
        {
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    /// <summary>
    /// Each integer is a Blazor sequence number that the diff uses to match frames between renders,
    /// so each must stay a constant literal at its call site; this page continues one numbering
    /// across BuildForm and its helper fragments.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Claim a domain name");
        builder.AddComponentParameter(2, "Level", 2);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        // The EditContext argument is ignored; BuildForm is converted to a RenderFragment and
        // reads _command directly, the same object passed as Model.
        RenderFragment<EditContext> formContent = _ => BuildForm;

        builder.OpenComponent<EditForm>(4);
        builder.AddComponentParameter(5, "Model", _command);
        builder.AddComponentParameter(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        builder.AddAttribute(7, "ChildContent", formContent);
        builder.CloseComponent();
    }

    private void BuildForm(RenderTreeBuilder builder)
    {
        // Validates _command against its data-annotation attributes; without a validator component
        // EditForm finds no messages and treats every submission as valid.
        builder.OpenComponent<DataAnnotationsValidator>(8);
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\n\n    ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-sm-12");

        builder.OpenComponent<FormField>(14);
        builder.AddComponentParameter(15, "Id", "dnsDomain");
        builder.AddComponentParameter(16, "Label", "Domain name");
        builder.AddAttribute(17, "ChildContent", new RenderFragment(BuildDomainInput));
        builder.CloseComponent();

        builder.AddMarkupContent(30, "\n            ");
        builder.AddMarkupContent(31, "<h3 class=\"mt-5\">Configuration instructions</h3>\n            ");

        builder.OpenElement(32, "p");
        builder.AddMarkupContent(33, "\n                To verify ownership of your domain, all you need to do is create a CNAME record under the ");
        // AddContent renders the typed domain as encoded text rather than markup; with an empty
        // input nothing appears between "the" and "domain name".
        builder.AddContent(34, _command.DnsDomain);
        builder.AddMarkupContent(35, " domain name.\n            ");
        builder.CloseElement();
        builder.AddMarkupContent(36, "\n            ");

        builder.OpenElement(37, "p");
        builder.AddMarkupContent(38, "\n                The hostname should be\n                <input class=\"form-control my-1\" type=\"text\" readonly value=\"signatures\">\n                and it should point at\n                ");
        builder.OpenElement(39, "input");
        builder.AddAttribute(40, "class", "form-control my-1");
        builder.AddAttribute(41, "type", "text");
        builder.AddAttribute(42, "readonly");
        builder.AddAttribute(43, "value", CnameRecord);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(44, "\n            ");

        builder.OpenElement(45, "p");
        builder.AddMarkupContent(46, "\n                The resultant record should look like this:<br>\n                ");
        builder.OpenElement(47, "code");
        builder.AddContent(48, ZoneFileEntry);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(49, "\n            ");
        builder.AddMarkupContent(50, "<p><strong>You'll need to create this record before continuing.</strong></p>\n\n            ");
        builder.AddMarkupContent(51, "<h3 class=\"mt-5\">Detailed instructions</h3>\n            ");

        builder.OpenElement(52, "p");
        builder.OpenElement(53, "a");
        builder.AddAttribute(54, "target", "_blank");
        // Built from the current input and record at each render, so the link reflects what was
        // typed; the same route is built again for the second link and the Generate instructions
        // button.
        builder.AddAttribute(55, "href", new ManualRoute(_command.DnsDomain, CnameRecord).RelativeUri);
        builder.AddContent(56, "You can find more detailed instructions to configure ");
        builder.AddContent(57, _command.DnsDomain);
        builder.AddContent(58, " here.");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(59, "\n            ");

        builder.OpenElement(60, "p");
        builder.AddMarkupContent(61, "\n                If you're not sure how to create this record, please contact whoever is responsible for your web site and send them a\n                ");
        builder.OpenElement(62, "a");
        builder.AddAttribute(63, "target", "_blank");
        builder.AddAttribute(64, "href", new ManualRoute(_command.DnsDomain, CnameRecord).RelativeUri);
        builder.AddContent(65, "link to these instructions");
        builder.CloseElement();
        builder.AddMarkupContent(66, ".\n            ");
        builder.CloseElement();
        builder.AddMarkupContent(67, "\n            ");
        builder.AddMarkupContent(68, "<p>\n                The necessary tweak should take them no more than a minute or two.\n            </p>");

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(69, "\n\n    ");

        builder.OpenComponent<BlockButtons>(70);
        builder.AddAttribute(71, "Middle", new RenderFragment(BuildMiddleButtons));
        builder.AddAttribute(77, "Right", new RenderFragment(BuildRightButtons));
        builder.CloseComponent();
    }

    private void BuildDomainInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "input-group");
        builder.AddMarkupContent(20, "<span class=\"input-group-text\">yourname@</span>\n                    ");
        builder.OpenElement(21, "input");
        builder.AddAttribute(22, "id", "dnsDomain");
        builder.AddAttribute(23, "type", "text");
        builder.AddAttribute(24, "autocorrect", "off");
        builder.AddAttribute(25, "autocapitalize", "none");
        builder.AddAttribute(26, "class", "form-control");
        builder.AddAttribute(27, "placeholder", "example.com");
        // Two-way binding written out by hand: value shows the formatted DnsDomain, the oninput
        // binder writes each keystroke back and triggers a re-render, and SetUpdatesAttributeName
        // marks value as updated by that event so the renderer does not overwrite the user's
        // edits.
        builder.AddAttribute(28, "value", BindConverter.FormatValue(_command.DnsDomain));
        builder.AddAttribute(29, "oninput", EventCallback.Factory.CreateBinder(this, value => _command.DnsDomain = value, _command.DnsDomain));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildMiddleButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(72, "a");
        builder.AddAttribute(73, "target", "_blank");
        builder.AddAttribute(74, "class", "btn btn-outline-secondary");
        builder.AddAttribute(75, "href", new ManualRoute(_command.DnsDomain, CnameRecord).RelativeUri);
        builder.AddContent(76, "Generate instructions");
        builder.CloseElement();
    }

    private void BuildRightButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BusyButton>(78);
        builder.AddComponentParameter(79, "Busy", Busy);
        // type=submit makes this button submit the EditForm, and sharing Busy lets it show the
        // state that HandleValidSubmit starts.
        builder.AddComponentParameter(80, "type", "submit");
        builder.AddComponentParameter(81, "class", "btn btn-primary");
        builder.AddAttribute(82, "ChildContent", new RenderFragment(content => content.AddContent(83, "Verify ownership and claim domain")));
        builder.CloseComponent();
    }
}
