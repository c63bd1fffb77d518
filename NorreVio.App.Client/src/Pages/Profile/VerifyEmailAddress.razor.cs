using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.EmailAddresses;
using NorreVio.App.Client.Pages.Profile.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages.Profile;

namespace NorreVio.App.Client.Pages.Profile;

/// <summary>
/// Page the emailed verification link opens. It sends the link's token to verify the registered
/// address, tells the outcome and goes on to the person's email addresses, which show the address
/// once the person's store has it.
/// </summary>
[Route("/profile/email-addresses/verify/{emailAddressVerificationToken}")]
[Authorize]
[Layout(typeof(ProfileLayout))]
public class VerifyEmailAddress : SafeComponentBase
{
    [Parameter, Required]
    public string EmailAddressVerificationToken { get; set; } = null!;
    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;
    [Inject] protected NavigationManager NavigationManager { get; set; } = null!;

    private Busy Busy { get; } = new();

    /// <summary>
    /// A token verifies only once, so each token the route brings is sent once, however often the
    /// parameters are set again.
    /// </summary>
    private string? _sentToken;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        if (EmailAddressVerificationToken == _sentToken) return;
        _sentToken = EmailAddressVerificationToken;

        using (Busy.Start("Verifying your email address..."))
        {
            try
            {
                await ApiClient.Do(new VerifyEmailAddressCommandV1(EmailAddressVerificationToken), CancellationToken.None);
                AlertCollection.Notify(Severity.Information, "Your email address has been verified.");
            }
            catch (Exception e)
            {
                // An unknown or used token is refused by the API; its message is shown.
                AlertCollection.Notify(Severity.Error, e.Message);
            }
        }

        NavigationManager.NavigateTo(new EmailAddressesRoute());
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Verify email address");
        builder.AddComponentParameter(2, "Divider", true);
        builder.CloseComponent();

        builder.OpenComponent<Loading>(3);
        builder.AddComponentParameter(4, "Message", Busy.Text);
        builder.CloseComponent();
    }
}
