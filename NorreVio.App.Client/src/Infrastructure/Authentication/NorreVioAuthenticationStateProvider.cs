/*
 * Supplies Blazor's authentication state from a JWT held by AuthTokenProvider. At construction,
 * and whenever the token provider signals a change, ReAuthenticate reads the token. It builds a
 * ClaimsPrincipal, replaces the cached state task and notifies Blazor. SignIn requests tokens from
 * the API and hands them to the token provider. SignOut clears the tokens, turns off Google
 * auto-select and navigates to the dashboard.
 */
using NorreVio.Api.Contracts.Authentication;
using NorreVio.Common.Routes.Client.Pages;

namespace NorreVio.App.Client.Infrastructure.Authentication;

public class NorreVioAuthenticationStateProvider : AuthenticationStateProvider
{
    public NorreVioAuthenticationStateProvider(
        AuthTokenProvider authTokenProvider,
        IJSRuntime jSRuntime,
        Lazy<IApiClient> apiClient,
        NavigationManager navigationManager)
    {
        _authTokenProvider = authTokenProvider;
        _apiClient = apiClient;
        _navigationManager = navigationManager;
        // The cast throws InvalidCastException if the runtime is not in-process.
        _jSRuntime = (IJSInProcessRuntime)jSRuntime;
        _authTokenProvider.AuthenticationStateChanged += OnAuthTokenProviderAuthenticationStateChanged;
        // The initial task runs ReAuthenticate first, which replaces _authenticationStateTask.
        // Awaiting the field afterwards therefore yields the freshly built state rather than this
        // wrapper.
        _authenticationStateTask = Task.Run(async () =>
            {
                await ReAuthenticate(CancellationToken.None);
                return await _authenticationStateTask;
            }
        );
    }

    public override Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        return _authenticationStateTask;
    }

    private async Task ReAuthenticate(CancellationToken cancellationToken)
    {
        // With no token, the identity falls back to an unauthenticated one.
        var authenticatedClaimsIdentity =
            await TryIdentifyingUsingAuthToken(cancellationToken) ??
            UnauthenticatedIdentity();

        _authenticationStateTask = Task.FromResult(
            new AuthenticationState(new ClaimsPrincipal(authenticatedClaimsIdentity)));

        NotifyAuthenticationStateChanged(_authenticationStateTask);
    }

    private async Task<ClaimsIdentity?> TryIdentifyingUsingAuthToken(CancellationToken cancellationToken)
    {
        var authToken = await _authTokenProvider.TryGetAuthToken(cancellationToken);
        if (authToken == null)
            return null;

        // The token is decoded only to take its claims; the identity is labelled with the "Bearer"
        // authentication type.
        var claims = _jwtSecurityTokenHandler.ReadJwtToken(authToken).Claims;
        return new ClaimsIdentity(claims, "Bearer");
    }

    private ClaimsIdentity UnauthenticatedIdentity()
    {
        _logger.Verbose("Could not procure an auth token. We're unauthenticated.");
        return new ClaimsIdentity(string.Empty);
    }

    /// <summary>
    /// Failures are logged at debug level and rethrown, so callers still see the exception.
    /// </summary>
    public async Task SignIn(string emailAddress, string password, CancellationToken cancellationToken)
    {
        try
        {
            var requestDto = new SignInRequestV1(emailAddress, password);

            var response = await _apiClient.Value.Request(requestDto, cancellationToken);

            await _authTokenProvider.AdoptTokens(response.AuthToken!, response.RefreshToken!, cancellationToken);
        }
        catch (Exception exception)
        {
            _logger.Debug(exception, "Authentication failed.");
            throw;
        }
    }

    public async Task SignOut(CancellationToken cancellationToken = default)
    {
        _logger.Verbose("Signing out.");

        // Tokens are cleared before the Google call, so a JS failure cannot leave the user signed
        // in.
        await _authTokenProvider.SignOut(cancellationToken);

        try
        {
            // Errors here are logged as warnings and swallowed so that navigation and the final
            // log still happen.
            await _jSRuntime.InvokeVoidAsync("google.accounts.id.disableAutoSelect", cancellationToken);
        }
        catch (Exception exception)
        {
            _logger.Warning(exception, "Failed to sign out from Google auth context");
        }

        _navigationManager.NavigateTo(new DashboardRoute().RelativeUri.ToString());

        _logger.Information("Signed out.");
    }

    private void OnAuthTokenProviderAuthenticationStateChanged()
    {
        // The re-authentication runs on a separate task, so the token provider's event returns
        // without waiting for it.
        Task.Run(async () =>
        {
            _logger.Verbose("Authentication state changed");
            await ReAuthenticate(CancellationToken.None);
        });
    }

    private readonly IJSInProcessRuntime _jSRuntime;
    private readonly NavigationManager _navigationManager;
    private readonly ILogger _logger = Log.ForContext<NorreVioAuthenticationStateProvider>();
    private readonly Lazy<IApiClient> _apiClient;
    private readonly AuthTokenProvider _authTokenProvider;
    private static readonly JwtSecurityTokenHandler _jwtSecurityTokenHandler = new();
    /// <summary>
    /// Holds the latest authentication state; ReAuthenticate replaces it on every run.
    /// </summary>
    private Task<AuthenticationState> _authenticationStateTask;
}
