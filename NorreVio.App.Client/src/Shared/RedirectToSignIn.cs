using Microsoft.AspNetCore.Components;
using Serilog;
using NorreVio.App.Client.Pages;
using NorreVio.Common.Routes.App.Account;

namespace NorreVio.App.Client.Shared;

/// <summary>
/// Sends a visitor who is not signed in from an authenticated route to the sign in page,
/// reloading the page fully.
/// </summary>
public class RedirectToSignIn : SafeComponentBase
{
    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    /// <summary>
    /// Renders nothing. The component only redirects.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        Log.Logger
            .ForContext<RedirectToSignIn>()
            .Verbose(
                "Attempted to view an authenticated route {Route} but user is not authenticated. Redirecting to sign in page.",
                Navigation.Uri);

        // forceLoad makes a full page request, so the sign-in page is served outside the
        // client-side router.
        Navigation.NavigateTo(new SignInRoute(), forceLoad: true);
    }
}
