/*
 * Shows the organization's claimed domain names as a table sorted by DnsDomain, each row with a
 * Remove button, or an introduction with a claim link when there are none. Rows are read straight
 * from OrganizationProvider.Value. The page re-renders whenever the provider raises ValueChanged,
 * which OnInitialized subscribes to. Remove asks for confirmation in a
 * RemoveDomainNameConfirmationModal and, unless that is cancelled, sends a delete command; it does
 * not change the displayed rows itself.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.DomainNames;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Shared;
using NorreVio.Api.Contracts.Validation;
using Blazored.Modal;
using Blazored.Modal.Services;
using NorreVio.Common.Routes.Client.Pages.Organizations.DomainNames;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Organizations.DomainNames;

[Route("organizations/{organizationId:guid}/domain-names")]
[Authorize]
[Layout(typeof(OrganizationLayout))]

public class List : SafeComponentBase
    {
    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;
    [Inject]
    protected IApiClient ApiClient { get; set; } = null!;
    [Inject]
    protected IModalService Modal { get; set; } = null!;
    [Inject]
    protected IAlertCollection AlertCollection { get; set; } = null!;
    [Inject]
    protected OrganizationProvider OrganizationProvider { get; set; } = null!;

    [Parameter]
    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    [Required]
    public OrganizationReadDto Organization => OrganizationProvider.Value;

    /// <summary>
    /// Sorted anew with the default string comparer on each access; BuildRenderTree reads it twice
    /// per render, once for Any and once for the rows.
    /// </summary>
    protected IReadOnlyCollection<DomainNameDto> DomainNames => Organization.DomainNames
        .OrderBy(d => d.DnsDomain)
        .ToArray();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The first action adds OnOrganizationChanged to the provider's event and the second
        // removes it. They are passed as a pair so the handler can be detached again, since an
        // attached handler would keep calling StateHasChanged on this page after it is gone.
        DoNowThen.UndoOnDispose(
            () => { OrganizationProvider.ValueChanged += OnOrganizationChanged; },
            () => { OrganizationProvider.ValueChanged -= OnOrganizationChanged; }
        );
    }

    private async Task Remove(DomainNameDto domainName)
    {
        // The key is nameof the modal's DnsDomain property, so renaming that property keeps the
        // parameter matched.
        var modalParameters = new ModalParameters
        {
            { nameof(RemoveDomainNameConfirmationModal.DnsDomain), domainName.DnsDomain }
        };

        var modalInstance = Modal.Show<RemoveDomainNameConfirmationModal>(
            "Remove " + domainName.DnsDomain + "?", modalParameters);
        // Waits until the modal closes; Cancelled is set when Cancel is clicked, and the Ok
        // payload from Confirm is never read, only the absence of cancellation.
        var modalResult = await modalInstance.Result;

        if (modalResult.Cancelled)
        {
            return;
        }

        try
        {
            // The route's OrganizationId and the row's Id select what to delete; a user-facing API
            // error becomes an alert and the list is left as it was, while other exceptions
            // propagate.
            await ApiClient.Do(new DeleteDomainNameCommandV1(OrganizationId, domainName.Id));
        }
        catch (UserErrorApiClientException e)
        {
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    /// <summary>
    /// Ignores the new value and only re-renders, because DomainNames reads from the provider on
    /// every render.
    /// </summary>
    void OnOrganizationChanged(OrganizationReadDto organization) => StateHasChanged();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Vanity domains");
        builder.AddComponentParameter(2, "Level", 2);
        builder.CloseComponent();

        // The two branches use separate sequence ranges, 3–25 and 26–37, so the diff never matches
        // table frames with introduction frames when the list switches between empty and
        // non-empty.
        if (DomainNames.Any())
        {
            RenderFragment rightButtons = right =>
            {
                right.OpenComponent<NavLink>(5);
                right.AddComponentParameter(6, "class", "btn btn-primary");
                right.AddComponentParameter(7, "href", new ClaimRoute(OrganizationId).RelativeUri);
                right.AddAttribute(8, "ChildContent", new RenderFragment(content => content.AddContent(9, "Claim a domain you own")));
                right.CloseComponent();
            };

            builder.OpenComponent<BlockButtons>(3);
            builder.AddAttribute(4, "Right", rightButtons);
            builder.CloseComponent();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "table-responsive text-nowrap");
            builder.OpenElement(12, "table");
            builder.AddAttribute(13, "class", "table table-hover");
            builder.AddMarkupContent(14, "<thead><th scope=\"col\">Domain name</th>\n            <th scope=\"col\">Actions</th></thead>\n            ");
            builder.OpenElement(15, "tbody");

            foreach (var domainName in DomainNames)
            {
                builder.OpenElement(16, "tr");
                // Keying rows by Id lets the diff keep each row and its click handler with the
                // same domain when a removal shifts the rows below it up.
                builder.SetKey(domainName.Id);
                builder.OpenElement(17, "td");
                builder.AddContent(18, domainName.DnsDomain);
                builder.CloseElement();
                builder.AddMarkupContent(19, "\n                    ");
                builder.OpenElement(20, "td");
                builder.OpenElement(21, "button");
                builder.AddAttribute(22, "class", "btn btn-sm btn-outline-danger");
                builder.AddAttribute(23, "type", "button");
                // domainName is a fresh variable on each foreach pass, so each button's lambda
                // removes its own row's domain.
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(domainName)));
                builder.AddMarkupContent(25, "Remove…");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            RenderFragment gettingStarted = content =>
            {
                content.AddMarkupContent(28, "<p>\n            Claiming your organisation's domain name(s) is how you can tell NorreVio which email addresses are yours.\n        </p>\n        ");
                content.AddMarkupContent(29, "<p>\n            This is the first step to managing all of your organisation members' signatures.\n        </p>\n        ");
                content.AddMarkupContent(30, "<p>\n            It's easy to do and doesn't take long, so let's get started!\n        </p>\n        ");
                content.OpenElement(31, "div");
                content.AddAttribute(32, "class", "d-grid gap-2");
                content.OpenComponent<NavLink>(33);
                content.AddComponentParameter(34, "class", "btn btn-primary");
                content.AddComponentParameter(35, "href", new ClaimRoute(OrganizationId).RelativeUri);
                content.AddAttribute(36, "ChildContent", new RenderFragment(link => link.AddContent(37, "Claim a domain you own")));
                content.CloseComponent();
                content.CloseElement();
            };

            builder.OpenComponent<GettingStarted>(26);
            builder.AddAttribute(27, "ChildContent", gettingStarted);
            builder.CloseComponent();
        }
    }
}
