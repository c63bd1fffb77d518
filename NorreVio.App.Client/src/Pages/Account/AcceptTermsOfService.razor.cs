/*
 * Page where a signed-in person accepts the Terms of Service. The accept handler sends the
 * command, then refreshes the person's record. It then navigates to the RedirectUrl query value if
 * that resolves inside this app, otherwise to the dashboard. Any failure becomes an error alert
 * instead of propagating.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Person.TermsOfService;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes;
using NorreVio.Common.Routes.App.Legal;
using NorreVio.Common.Routes.Client.Pages;

namespace NorreVio.App.Client.Pages.Account;

[Route("/account/accept-terms")]
[Authorize]
public partial class AcceptTermsOfService : SafeComponentBase
{
  private Busy Busy { get; } = new();
  
  [Inject] protected IApiClient ApiClient { get; set; } = default!;
  [Inject] protected NavigationManager NavigationManager { get; set; } = default!;
  [Inject] protected IAlertCollection AlertCollection { get; set; } = default!;
  [Inject] protected PersonStateStore PersonStateStore { get; set; } = default!;
  [Inject] protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = default!;

  private async Task HandleAccept()
  {
    using IDisposable busy = Busy.Start("Recording your acceptance...");
    try
    {
      await ApiClient.Do(new AcceptTermsOfServiceCommandV1(), CancellationToken.None);
      // Reloads the person so the stored record includes the new acceptance before leaving the
      // page.
      await PersonStateStore.Refresh(LoggedInPersonStateStore.LoggedInPersonId, CancellationToken.None);

      Uri target = ResolveWithinApp(NavigationManager.TryGetQueryParameter<Uri>("RedirectUrl"))
        ?? new DashboardRoute().RelativeUri;
      NavigationManager.NavigateTo(target);
    }
    catch (Exception e)
    {
      AlertCollection.Notify(Severity.Error, e.Message);
    }
  }

  /// <summary>
  /// Relative values are resolved against the base URI. The result is kept only when its scheme,
  /// host and port equal the base's, so a relative path is kept and an absolute URL on another host
  /// gives null.
  /// </summary>
  private Uri? ResolveWithinApp(Uri? requested)
  {
    if (requested is null) return null;
    Uri baseUri = new(NavigationManager.BaseUri);
    Uri absolute = requested.IsAbsoluteUri ? requested : new Uri(baseUri, requested);
    return Uri.Compare(absolute, baseUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0
      ? absolute
      : null;
  }
}
