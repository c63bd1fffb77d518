/*
 * Shows the Terms of Service for one organisation and records an administrator's acceptance of
 * them. The page embeds the terms in a frame and offers a single busy-aware button. Clicking it
 * sends the acceptance command through the API client and then refreshes that organisation in the
 * shared state store. It then navigates to a RedirectUrl query value if that value resolves to
 * this app's own origin, or to the dashboard otherwise. Any exception along that path is shown as
 * an error alert, and the user stays on the page.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.TermsOfService;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.Routes.App.Legal;
using NorreVio.Common.Routes.Client.Pages;

namespace NorreVio.App.Client.Pages.Organizations;

[Route("organizations/{organizationId:guid}/accept-terms")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public class AcceptTermsOfService : SafeComponentBase
{
    [Inject]
    protected IApiClient ApiClient { get; set; } = null!;
    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;
    [Inject]
    protected IAlertCollection AlertCollection { get; set; } = null!;
    [Inject]
    protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;
    
    /// <summary>
    /// Bound from the {organizationId:guid} route segment, so it is a parsed guid whenever the page
    /// is reached through its route.
    /// </summary>
    [Parameter, Required, NotDefault]
    public Guid OrganizationId { get; set; }

    private Busy Busy { get; } = new();

    private async Task HandleAccept()
    {
        // The busy scope lasts until the method returns, covering the command, the refresh,
        // navigation and any alert, so the BusyButton sharing this Busy instance reflects the
        // whole operation.
        using var _ = Busy.Start("Recording your organisation's acceptance...");

        try
        {
            await ApiClient.Do(new AcceptOrganizationTermsOfServiceCommandV1(OrganizationId));
            // Refreshed only after the command succeeds and before navigating, so the store
            // already holds the organisation as it is after acceptance when the next page reads
            // it.
            await OrganizationsStateStore.Refresh(OrganizationId);

            // A missing, unresolvable or cross-origin RedirectUrl becomes null here, and the
            // dashboard route is used instead.
            Uri? destination = ToSameOriginUri(NavigationManager.TryGetQueryParameter<Uri>("RedirectUrl"))
                               ?? new DashboardRoute().RelativeUri;
            NavigationManager.NavigateTo(destination);
        }
        catch (Exception ex)
        {
            // Failures from the command, the refresh or navigation all land here; nothing
            // navigates, so the button can be used again.
            AlertCollection.Notify(Severity.Error, ex.Message);
        }
    }

    private Uri? ToSameOriginUri(Uri? uri)
    {
        if (uri is null)
            return null;

        // A relative value such as /profile resolves onto this base and passes the check below; an
        // absolute URI for another host, or for the same host on a different scheme or port,
        // yields null.
        var baseUri = new Uri(NavigationManager.BaseUri);
        if (!Uri.TryCreate(baseUri, uri, out Uri? resolved))
            return null;

        // SchemeAndServer covers scheme, host and port, compared without regard to case; path and
        // query play no part in the decision.
        return Uri.Compare(resolved, baseUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0
            ? resolved
            : null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Accept our Terms of Service for your organisation");
        builder.AddComponentParameter(2, "Divider", true);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "p");
        builder.AddMarkupContent(5, "\n    As an administrator, you're accepting our Terms of Service on behalf of your organisation, which includes our\n    ");
        builder.OpenElement(6, "a");
        builder.AddAttribute(7, "href", new DataProcessingAgreementRoute().RelativeUri);
        builder.AddAttribute(8, "target", "_blank");
        builder.AddContent(9, "Data Processing Agreement");
        builder.CloseElement();
        builder.AddMarkupContent(10, " (clause 1.3). Read the Terms below, or\n    ");
        builder.OpenElement(11, "a");
        builder.AddAttribute(12, "href", new TermsOfServiceRoute().RelativeUri);
        builder.AddAttribute(13, "target", "_blank");
        builder.AddContent(14, "open them in a new tab");
        builder.CloseElement();
        builder.AddMarkupContent(15, ".\n");
        builder.CloseElement();
        builder.AddMarkupContent(16, "\n\n");

        // The terms are loaded from the embed route inside a fixed-height frame, while the links
        // above open the full pages in new tabs.
        builder.OpenElement(17, "iframe");
        builder.AddAttribute(18, "src", new TermsOfServiceEmbedRoute().RelativeUri);
        builder.AddAttribute(19, "title", "Terms of Service");
        builder.AddAttribute(20, "class", "w-100 mb-3");
        builder.AddAttribute(21, "style", "height: 50vh; border: 1px solid var(--bs-border-color);");
        builder.CloseElement();
        builder.AddMarkupContent(22, "\n\n");

        builder.OpenComponent<BlockButtons>(23);
        builder.AddComponentParameter(24, "Right", new RenderFragment(buttons =>
        {
            buttons.OpenComponent<BusyButton>(25);
            buttons.AddComponentParameter(26, "Busy", Busy);
            buttons.AddComponentParameter(27, "role", "button");
            buttons.AddComponentParameter(28, "type", "button");
            buttons.AddComponentParameter(29, "class", "btn btn-primary");
            // Created with this component as receiver, so the page re-renders after HandleAccept
            // completes.
            buttons.AddComponentParameter(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleAccept));
            buttons.AddComponentParameter(31, "ChildContent", new RenderFragment(label => label.AddContent(32, "I accept on behalf of my organisation")));
            buttons.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
