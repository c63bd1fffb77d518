/*
 * Renders the email-preferences page with two buttons that opt the user in to or out of
 * non-essential email. Each handler sends UpdateContactPreferencesCommandV1, with true for opting
 * in and false for opting out. It then posts an information alert on success or the exception
 * message on failure. Both buttons receive the same Busy instance, and the page does not show
 * which preference is currently set.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Person.ContactPreferences;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Pages.Profile.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;

namespace NorreVio.App.Client.Pages.Profile;

[Route("/account/email-preferences")]
[Authorize]
[Layout(typeof(ProfileLayout))]
public class EmailPreferences : SafeComponentBase
{
    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;
    [Inject] protected NavigationManager NavigationManager { get; set; } = null!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;
    [Inject] protected PersonProvider PersonProvider { get; set; } = null!;

    /// <summary>
    /// This one instance is passed to both buttons and used by both click handlers.
    /// </summary>
    private Busy Busy { get; } = new();

    private async Task OnOptInClick()
    {
        // The busy scope ends when the method returns, after the alert has been posted.
        using var _ = Busy.Start("Opting in to non-essential email");

        try
        {
            // The constructor flag is the only difference from OnOptOutClick: true requests
            // opt-in.
            var command = new UpdateContactPreferencesCommandV1(true);
            // No cancellation token is supplied, so the request is not aborted if the page is
            // left.
            await ApiClient.Do(command, CancellationToken.None);
            AlertCollection.Notify(Severity.Information, "You have been opted in to non-essential emails.");
        }
        catch (Exception e)
        {
            // Failures become an error alert with the exception message and are not rethrown.
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    private async Task OnOptOutClick()
    {
        using var _ = Busy.Start("Opting out of non-essential email");

        try
        {
            // False requests opt-out; the rest mirrors OnOptInClick.
            var command = new UpdateContactPreferencesCommandV1(false);
            await ApiClient.Do(command, CancellationToken.None);
            AlertCollection.Notify(Severity.Information, "You have been opted out of non-essential emails.");
        }
        catch (Exception e)
        {
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Email preferences");
        builder.AddComponentParameter(2, "Divider", true);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n");
        builder.AddMarkupContent(4, "<h2>Newsletters, tips, tricks and guides</h2>\n");
        builder.AddMarkupContent(5, "<div class=\"mb-3\"><p>\n        We try to make these emails helpful but we understand they're not for everyone.\n    </p></div>\n\n");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "mb-3");

        builder.OpenComponent<BusyButton>(8);
        builder.AddComponentParameter(9, "Busy", Busy);
        builder.AddComponentParameter(10, "type", "button");
        builder.AddComponentParameter(11, "class", "btn btn-primary");
        // Creating the callback with this as receiver makes Blazor re-render the page once the
        // handler's task completes.
        builder.AddComponentParameter(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOptInClick));
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.AddMarkupContent(14, "\n        Opt in to non-essential emails\n    ");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(15, "\n    ");

        builder.OpenComponent<BusyButton>(16);
        builder.AddComponentParameter(17, "Busy", Busy);
        builder.AddComponentParameter(18, "type", "button");
        builder.AddComponentParameter(19, "class", "btn btn-outline-secondary");
        builder.AddComponentParameter(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOptOutClick));
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.AddMarkupContent(22, "\n        Opt out of non-essential emails\n    ");
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
