/*
 * Base for client state stores: it subscribes each store to the SignalR message pump and to
 * authentication changes, and turns those changes into OnSignedIn and OnSignedOut calls on the
 * thread pool. The first check runs from the constructor and later ones from
 * AuthenticationStateChanged; each gets a 30-second token and logs failures instead of throwing.
 * It records the signed-in person id from the Sid claim and uses it to scope local-storage cache
 * keys and to gate cache reads, writes and removals. Subscriptions are registered in DoNowThen and
 * undone on DisposeAsync.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Newtonsoft.Json;
using Serilog;
using NorreVio.Api.Client;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.App.Client.Pages;
using System.Security.Claims;

namespace NorreVio.App.Client.Infrastructure.State;

/// <summary>
/// Bundles the dependencies every store needs, so derived constructors pass a single argument to
/// the base.
/// </summary>
public class StateStoreBaseArgs : IServiceArguments
{
    public StateStoreBaseArgs(SignalRMessagePump messagePump, AuthenticationStateProvider authenticationStateProvider, ILogger logger)
    {
        MessagePump = messagePump;
        AuthenticationStateProvider = authenticationStateProvider;
        Logger = logger;
    }

    public SignalRMessagePump MessagePump { get; }
    public AuthenticationStateProvider AuthenticationStateProvider { get; }
    public ILogger Logger { get; }
}

public abstract class StateStoreBase :
    IStateStore,
    IAsyncDisposable
{
    private readonly AuthenticationStateProvider _authenticationStateProvider;
    private readonly ILogger _logger;
    private readonly SignalRMessagePump _messagePump;

    /// <summary>
    /// Pairs each setup action, run at once, with an undo action that runs when DoNowThen is
    /// disposed.
    /// </summary>
    protected DisposeActions DoNowThen { get; } = new();

    /// <summary>
    /// The principal last handled; a repeated state carrying the same object is ignored.
    /// </summary>
    private ClaimsPrincipal? _previousUser;

    protected StateStoreBase(StateStoreBaseArgs args)
    {
        _messagePump = args.MessagePump;
        _logger = args.Logger;
        _authenticationStateProvider = args.AuthenticationStateProvider;

        DoNowThen
            .UndoOnDispose(
            () =>
            {
                _authenticationStateProvider.AuthenticationStateChanged += AuthenticationStateProviderOnAuthenticationStateChanged;
            },
            () =>
            {
                _authenticationStateProvider.AuthenticationStateChanged -= AuthenticationStateProviderOnAuthenticationStateChanged;
            });

        DoNowThen
            .UndoOnDispose(
            () =>
            {
                _messagePump.Subscribe(this);
            },
            () =>
            {
                _messagePump.Unsubscribe(this);
            });

        Initialize();
    }

    public virtual async ValueTask DisposeAsync()
    {
        await Task.CompletedTask;

        DoNowThen.Dispose();
    }

    public event Action? StateHasChanged;

    private void Initialize()
    {
        // The current state is fetched off the constructor's thread and fed through the same
        // handler as later changes.
        _ = Task.Run(() =>
        {
            _logger.Verbose("{StateStore} initializing...", GetType().Name);

            var task = _authenticationStateProvider.GetAuthenticationStateAsync();

            AuthenticationStateProviderOnAuthenticationStateChanged(task);
        });
    }

    private void AuthenticationStateProviderOnAuthenticationStateChanged(
        Task<AuthenticationState> authenticationStateTask)
    {
        _ = Task.Run(async () =>
        {
            // The token is cancelled 30 seconds after this point and passed down to OnSignedIn or
            // OnSignedOut.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));

            try
            {
                await OnAuthenticationStateChanged(authenticationStateTask, cts.Token);
            }
            catch (Exception e)
            {
                _logger.Error(e, "{StateStore} could not follow the sign-in change.", GetType().Name);
            }
        });
    }

    protected virtual async Task OnAuthenticationStateChanged(
        Task<AuthenticationState> task,
        CancellationToken cancellation)
    {
        var authenticationState = await task;
        var user = authenticationState.User;

        // == on ClaimsPrincipal compares references, so only a new principal object triggers
        // sign-in or sign-out work.
        if (_previousUser == user)
        {
            return;
        }

        _previousUser = user;

        if (user.Identity?.IsAuthenticated ?? false)
        {
            // A missing or non-Guid Sid claim leaves SignedInPersonId as it was, which can be
            // null.
            if (Guid.TryParse(user.Claims.FirstOrDefault(c => c.Type == ClaimTypes.Sid)?.Value, out var personId))
            {
                SignedInPersonId = personId;
            }

            _logger.Verbose("User has signed in. Refreshing {StateStore}...", GetType().Name);

            await OnSignedIn(cancellation);
        }
        else
        {
            _logger.Verbose("User has signed out. Clearing {StateStore}...", GetType().Name);

            // SignedInPersonId is not reset on sign-out, so OnSignedOut can still build and clear
            // the departing person's cache key.
            await OnSignedOut(cancellation);
        }

        // Raised after either branch, so views re-render once the store has been refilled or
        // emptied.
        RaiseStateHasChanged();
    }

    protected Guid? SignedInPersonId { get; private set; }

    /// <summary>
    /// For example, name "person" and version 1 give norrevio.state.person.v1.{id}; raising the
    /// version moves readers to a new key, so entries written in an older shape are not read.
    /// </summary>
    protected string CacheKey(string name, int schemaVersion) =>
        $"norrevio.state.{name}.v{schemaVersion}.{SignedInPersonId}";

    protected async Task<T?> LoadCache<T>(ILocalStorageService localStorage, string key) where T : class
    {
        try
        {
            // With no signed-in id, every cache helper returns without touching storage.
            if (SignedInPersonId == null)
            {
                return null;
            }
            var json = await localStorage.GetItemAsStringAsync(key);

            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            using var reader = new StringReader(json);

            // Uses the API client's serializer, so cached DTOs are read in the same format
            // SaveCache wrote them.
            return (T?)CacheSerializer.Deserialize(reader, typeof(T));
        }
        catch (Exception e)
        {
            // Any failure, including malformed JSON, is logged at verbose level and treated as a
            // miss.
            _logger.Verbose(e, "{StateStore} could not read cache entry {CacheKey}. Treating it as a cache miss.", GetType().Name, key);

            return null;
        }
    }

    protected async Task SaveCache<T>(ILocalStorageService localStorage, string key, T value)
        where T : class
    {
        try
        {
            if (SignedInPersonId == null)
            {
                return;
            }

            using var writer = new StringWriter();

            CacheSerializer.Serialize(writer, value);

            await localStorage.SetItemAsStringAsync(key, writer.ToString());
        }
        catch (Exception e)
        {
            // A failed write is only logged; callers have already applied the value in memory.
            _logger.Verbose(e, "{StateStore} could not write cache entry {CacheKey}.", GetType().Name, key);
        }
    }

    protected async Task ClearCache(ILocalStorageService localStorage, string key)
    {
        try
        {
            if (SignedInPersonId == null) return;

            await localStorage.RemoveItemAsync(key);
        }
        catch (Exception e)
        {
            _logger.Verbose(e, "{StateStore} could not clear cache entry {CacheKey}.", GetType().Name, key);
        }
    }

    protected abstract Task OnSignedIn(CancellationToken cancellationToken);

    protected abstract Task OnSignedOut(CancellationToken cancellationToken);

    protected void RaiseStateHasChanged()
    {
        StateHasChanged?.Invoke();
    }

    /// <summary>
    /// Runs a fetch on the thread pool without waiting for it; a failure is logged as a warning
    /// with the organization's id, since the next ask tries again.
    /// </summary>
    protected void FetchInBackground(Func<Task> fetch, string failureMessageTemplate, Guid organizationId)
    {
        _ = Task.Run(fetch).ContinueWith(t => _logger.Warning(t.Exception, failureMessageTemplate, organizationId),
            TaskContinuationOptions.OnlyOnFaulted);
    }

    private static readonly ApiClientSerializer CacheSerializer = new();
}
