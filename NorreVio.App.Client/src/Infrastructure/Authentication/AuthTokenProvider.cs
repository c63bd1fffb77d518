/*
 * Supplies a current JWT access token, looking first at the in-memory copy, then at a browser
 * cookie, and finally exchanging a refresh token stored in a cookie for a new token pair through
 * the API client. TryGetAuthToken runs this chain under a one-slot semaphore, so callers go
 * through it one at a time and a caller that waited finds the token already in memory. The
 * in-memory token sits behind the AuthToken property, whose setter raises change events. SignOut
 * and AdoptTokens write memory and cookies directly. Validity is judged by each token's
 * ValidFrom/ValidTo window against the injected NodaTime clock.
 */
using System.IdentityModel.Tokens.Jwt;
using NodaTime;
using NodaTime.Extensions;
using Serilog;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Authentication;
using NorreVio.App.Client.Infrastructure.Cookies;

namespace NorreVio.App.Client.Infrastructure.Authentication;

public class AuthTokenProvider
{
    /// <summary>
    /// Held for the whole lookup chain in TryGetAuthToken, so at most one caller at a time can
    /// reach the refresh request.
    /// </summary>
    private readonly SemaphoreSlim _authTokenSemaphore = new(1, 1);
    private const string _refreshTokenKey = "norrevio_refresh_token";
    private const string _authTokenKey = "norrevio_auth_token";

    /// <summary>
    /// Resolved through Value only on the refresh path, so constructing this provider does not
    /// construct the API client.
    /// </summary>
    private readonly Lazy<IApiClient> _apiClient;
    private readonly BrowserCookies _browserCookies;
    private readonly IClock _clock;
    private readonly JwtSecurityTokenHandler _jwtSecurityTokenHandler;
    /// <summary>
    /// Backing field for AuthToken; writes go through that property so the change events fire.
    /// </summary>
    private string? _authToken;
    private readonly ILogger _logger = Log.ForContext<AuthTokenProvider>();

    public AuthTokenProvider(
        BrowserCookies browserCookies,
        Lazy<IApiClient> apiClient,
        JwtSecurityTokenHandler jwtSecurityTokenHandler,
        IClock clock)
    {
        _browserCookies = browserCookies;
        _apiClient = apiClient;
        _jwtSecurityTokenHandler = jwtSecurityTokenHandler;
        _clock = clock;
    }

    private string? RefreshTokenFromCookie
    {
        get => _browserCookies[_refreshTokenKey];
        set => _browserCookies[_refreshTokenKey] = value;
    }

    private string? AuthTokenFromCookie
    {
        get => _browserCookies[_authTokenKey];
        set => _browserCookies[_authTokenKey] = value;
    }

    private string? AuthToken
    {
        get => _authToken;
        set
        {
            // Strings compare by value, so re-assigning the same token raises no events.
            if (_authToken == value)
                return;

            // True only when exactly one of the old and new values is null: replacing one token
            // with another raises AuthTokenChanged alone, while going from null to a token or back
            // raises both events.
            var stateChanged = _authToken == null != (value == null);


            _authToken = value;
            
            AuthTokenChanged?.Invoke();

            if (stateChanged)
            {
                AuthenticationStateChanged?.Invoke();
            }
        }
    }

    public event Action? AuthenticationStateChanged;
    public event Action? AuthTokenChanged;

    /// <summary>
    /// Returns null when memory, cookie and refresh token all fail to produce a valid token; the
    /// cancellation token can abort the wait for the semaphore.
    /// </summary>
    public async Task<string?> TryGetAuthToken(CancellationToken cancellationToken)
    {
        await _authTokenSemaphore.WaitAsync(cancellationToken);
        try
        {
            var authToken = TryUsingAuthTokenFromMemory();

            // The null-coalescing assignments consult the cookie only when memory had no valid
            // token, and the refresh token only when both failed.
            authToken ??= await TryUsingAuthTokenFromCookie(cancellationToken);

            authToken ??= await TryUsingExistingRefreshToken(cancellationToken);

            // A cookie or refresh result has already been stored by its helper, so this assignment
            // is then a no-op; a null result leaves the provider signed out.
            AuthToken = authToken;

            return AuthToken;
        }
        finally
        {
            _authTokenSemaphore.Release();
        }
    }

    private string? TryUsingAuthTokenFromMemory()
    {
        _logger.Verbose("Attempting to find an existing auth token in memory...");
        var tok = AuthToken;
        if (tok == null)
        {
            _logger.Verbose("No auth token in memory.");
            return null;
        }

        // An expired or unreadable token is cleared through the property, which raises
        // AuthenticationStateChanged.
        if (!IsValid(tok))
        {
            _logger.Verbose("We have an auth token in memory but it is not valid. Removing it.");
            AuthToken = null;
            return null;
        }

        _logger.Verbose("We have a valid auth token in memory.");
        return tok;
    }

    private async Task<string?> TryUsingAuthTokenFromCookie(CancellationToken cancellationToken)
    {
        await Task.Yield();
        _logger.Verbose("Attempting to find an existing auth token in a cookie...");

        var tok = AuthTokenFromCookie;
        if (tok == null)
        {
            _logger.Verbose("No auth token in cookie.");
            return null;
        }

        if (!IsValid(tok))
        {
            _logger.Verbose("We have an auth token in a cookie but it is not valid. Removing it.");
            // Removing the invalid cookie means later calls skip straight to the refresh token.
            AuthTokenFromCookie = null;
            return null;
        }

        _logger.Verbose("We have a valid auth token in a cookie.");

        // Stored here so the events fire as soon as the cookie token is adopted.
        AuthToken = tok;
        return tok;
    }

    private async Task<string?> TryUsingExistingRefreshToken(CancellationToken cancellationToken)
    {
        await Task.Yield();
        _logger.Verbose("Attempting to find an existing refresh token in a cookie...");

        var rt = RefreshTokenFromCookie;
        if (rt == null)
        {
            _logger.Verbose("No refresh token in cookie.");
            return null;
        }

        try
        {
            // The refresh token is also read as a JWT and its time window checked; an unreadable
            // or expired one is deleted without calling the API.
            if (!IsValid(rt))
            {
                _logger.Verbose("Refresh token is not current. Removing it.");
                RefreshTokenFromCookie = null;
                return null;
            }

            _logger.Verbose("We have a refresh token. Attempting to use it to procure an auth token.");

            var request = new RefreshTokensRequestV1(rt);

            var response = await _apiClient.Value
                .Request<RefreshTokensRequestV1, RefreshTokensResponseV1>(request, cancellationToken);

            // The response replaces the memory token and both cookies, so the refresh token used
            // here is overwritten by the one returned.
            AuthToken = response.AuthToken;
            AuthTokenFromCookie = response.AuthToken;
            RefreshTokenFromCookie = response.RefreshToken;

            _logger.Verbose("Successfully procured an auth token using our refresh token.");

            return response.AuthToken;
        }
        catch (Exception ex)
        {
            // Report a warning instead of an error, as this will fail when the session has been hibernated.
            _logger.Warning(ex, "An exception occurred while attempting to authenticate using an existing refresh token.");
            // Any failure returns null and leaves the cookies as they were, so the same refresh
            // token is tried again on the next call.
            return null;
        }
    }

    /// <summary>
    /// Any exception while parsing, such as a malformed string, yields false instead of
    /// propagating.
    /// </summary>
    private bool IsValid(string? jwt)
    {
        try
        {
            var token = _jwtSecurityTokenHandler.ReadJwtToken(jwt);
            var now = _clock.GetCurrentInstant();
            var isCurrent = token.IsCurrent(now);
            _logger.Verbose("Token is valid from {ValidFrom} until {ValidTo}. It is now {Now}. Token is {TokenValidity}.", token.ValidFrom, token.ValidTo, now, isCurrent ? "valid" : "not valid");
            return isCurrent;
        }
        catch (Exception ex)
        {
            // This can happen if the token is corrupted or otherwise unreadable.
            _logger.Warning(ex, "An exception occurred while attempting to decode an existing token.");
            return false;
        }
    }

    /// <summary>
    /// The two known cookies are removed through the setters after ClearAll; clearing the memory
    /// token last raises AuthenticationStateChanged if a token was held.
    /// </summary>
    public async Task SignOut(CancellationToken cancellationToken)
    {
        await _browserCookies.ClearAll();

        RefreshTokenFromCookie = null;
        AuthTokenFromCookie = null;

        AuthToken = null;
    }

    /// <summary>
    /// Stores a token pair obtained elsewhere; memory is set first, so event handlers run before
    /// the cookies are written.
    /// </summary>
    public async Task AdoptTokens(string authToken, string refreshToken, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        
        AuthToken = authToken;
        AuthTokenFromCookie = authToken;
        RefreshTokenFromCookie = refreshToken;
    }
}

static class JwtSecurityTokenExtensionMethods
{
    /// <summary>
    /// Both bounds are inclusive: with ValidFrom 10:00 and ValidTo 11:00, now = 11:00 is current
    /// and 11:00:01 is not.
    /// </summary>
    public static bool IsCurrent(this JwtSecurityToken token, Instant now)
    {
        var notBefore = token.ValidFrom.ToInstant();
        var notAfter = token.ValidTo.ToInstant();

        if (now < notBefore)
            return false;

        if (now > notAfter)
            return false;

        return true;
    }
}
