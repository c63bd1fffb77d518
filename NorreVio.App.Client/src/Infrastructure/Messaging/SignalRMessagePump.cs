/*
 * Keeps a SignalR connection to the API's message-bus hub and passes incoming events on to
 * registered subscribers. StartAsync launches a background retry loop that builds a fresh
 * connection for each attempt, registers a handler for every IEvent type in the contracts
 * assembly, and limits each attempt to the handshake timeout. Once connected, the client's
 * automatic reconnect takes over. A one-slot semaphore keeps start and stop from running at the
 * same time, and a disposal token ends the retry loop. An event reaches only the subscribers that
 * implement IObserveEvent for its type.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Infrastructure.Authentication;
using NorreVio.App.Client.Infrastructure.Logging;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.Serialization;
using Serilog;
using SerilogTimings.Extensions;
using ILogger = Serilog.ILogger;

// ReSharper disable FunctionNeverReturns

namespace NorreVio.App.Client.Infrastructure.Messaging;

public class SignalRMessagePump : IAsyncDisposable
{
    /// <summary>
    /// Filtered by type at dispatch time, so a subscriber added after connecting still receives
    /// later events.
    /// </summary>
    private readonly List<object> _allSubscribers = [];
    /// <summary>
    /// Sent as the X-Correlation-ID header on the hub connection and attached to every log entry
    /// from this instance.
    /// </summary>
    private readonly string _correlationId = Guid.NewGuid().ToString("n");
    private readonly SemaphoreSlim _hubSemaphore = new(1, 1);
    /// <summary>
    /// Cancelled at disposal, so the start loop stops retrying and lets go of _hubSemaphore.
    /// </summary>
    private readonly CancellationTokenSource _disposing = new();

    private readonly ClientAppSettings _clientAppSettings;
    private readonly ILogger _logger;
    private readonly AuthTokenProvider _authTokenProvider;
    private HubConnection? _hubConnection;

    public SignalRMessagePump(
        ClientAppSettings clientAppSettings,
        ILogger logger,
        AuthTokenProvider authTokenProvider)
    {
        _clientAppSettings = clientAppSettings;
        _authTokenProvider = authTokenProvider;
        _logger = logger.ForContext<SignalRMessagePump>()
            .ForContext("CorrelationId", _correlationId);
    }

    /// <summary>
    /// Reads Disconnected whenever no connection object exists, such as between a failed attempt
    /// and the next, or after a stop.
    /// </summary>
    public HubConnectionState ConnectionState => _hubConnection?.State ?? HubConnectionState.Disconnected;

    public async ValueTask DisposeAsync()
    {
        // Cancelled first so the start loop exits and releases the semaphore; without it,
        // StopHubConnection would wait for the lock until a connection succeeded.
        _disposing.Cancel();
        await StopHubConnection();

        await (_hubConnection?.DisposeAsync().AsTask() ?? Task.CompletedTask);
    }

    public event Action<HubConnectionState>? ConnectionStateChanged;

    public void Subscribe(object subscriber)
    {
        _allSubscribers.Add(subscriber);
    }

    public void Unsubscribe(object subscriber)
    {
        _allSubscribers.Remove(subscriber);
    }

    public async Task StartAsync()
    {
        // This more or less fires and forgets, i.e. we continually try to reconnect but leave
        // it up to the subscriber to either await the Connected event, or read the ConnectionState.

        await Task.CompletedTask;

        // The background task is not awaited; callers learn of success through
        // ConnectionStateChanged or ConnectionState.
        _ = Task.Run(StartHubConnection);
    }

    private async Task StartHubConnection()
    {
        using var op = _logger.BeginOperation("Starting SignalR message pump");
        // The lock is held for the whole retry loop, so a StopHubConnection issued meanwhile waits
        // until a connection succeeds or disposal ends the loop.
        using (await _hubSemaphore.LockAsync())
        {
            while (!_disposing.IsCancellationRequested)
            {
                var hubUri = new Uri(_clientAppSettings.ApiEndpoint.Endpoint, "/hubs/message-bus");

                _hubConnection = new HubConnectionBuilder()
                    .WithUrl(hubUri, options =>
                    {
                        options.Headers["X-Correlation-ID"] = _correlationId;

                        // The client asks for a token when it connects and reconnects, which may
                        // trigger a refresh in the provider.
                        options.AccessTokenProvider = async () =>
                            await _authTokenProvider.TryGetAuthToken(CancellationToken.None);
                    })
                    .WithAutomaticReconnect(new RetryForeverPolicy())
                    .AddNewtonsoftJsonProtocol(options =>
                    {
                        options.PayloadSerializerSettings = new SignalRSerializerSettings();
                    })
                    .ConfigureLogging(logging =>
                    {
                        logging.AddSerilog(_logger);
                        // Trace lets every client message through to Serilog, whose own
                        // configuration then decides what is kept.
                        logging.SetMinimumLevel(LogLevel.Trace);
                    })
                    .Build();

                _hubConnection.HandshakeTimeout = TimeSpan.FromSeconds(15);
                _hubConnection.KeepAliveInterval = TimeSpan.FromSeconds(15);
                // The server timeout is twice the keep-alive interval.
                _hubConnection.ServerTimeout = TimeSpan.FromSeconds(30);

                _hubConnection.Reconnecting += OnHubConnectionReconnecting;
                _hubConnection.Reconnected += OnHubConnectionReconnected;
                _hubConnection.Closed += OnHubConnectionClosed;

                // Handlers are registered on each new connection before it starts, and
                // registration repeats on every attempt because each attempt builds a new
                // connection.
                SubscribeToAllEventTypes();

                // Bounds each attempt to the 15 second handshake timeout; on expiry both tasks
                // below are cancelled and the loop retries. Disposal cancels them at once.
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(_disposing.Token);
                cts.CancelAfter(_hubConnection.HandshakeTimeout);

                // Create a task that will complete when the connection is established.
                var connectionTask = Task.Run(async () =>
                {
                    // Polls the state once per second until it reads Connected.
                    while (_hubConnection.State != HubConnectionState.Connected)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1), cts.Token);
                    }
                }, cts.Token);

                var startTask = _hubConnection.StartAsync(cts.Token);

                try
                {
                    // WhenAny yields whichever task finishes first, and the outer await rethrows
                    // its exception. For example, if the server refuses the connection, StartAsync
                    // throws, and the loop retries after a one-second pause; on timeout, both
                    // tasks are cancelled and the attempt fails the same way.
                    await await Task.WhenAny(startTask, connectionTask);
                    RaiseConnectionStateChanged();
                    op.Complete();
                    break;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "An exception occurred while connecting to the SignalR hub. Retrying.");
                    // The failed connection is disposed and the field cleared, so ConnectionState
                    // reports Disconnected during the pause.
                    await _hubConnection.DisposeAsync();
                    _hubConnection = null;
                    // If disposal happens during the pause, the delay ends without throwing and
                    // the loop condition then stops the retries.
                    await Task.Delay(TimeSpan.FromSeconds(1), _disposing.Token)
                        .ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
                }
            }

            // We have an active connections which will automatically reconnect as needed.
        }
    }

    private async Task StopHubConnection()
    {
        using var op = _logger.BeginOperation("Stopping SignalR message pump");

        // Waits for any running start loop to finish before touching the connection.
        using var _ = await _hubSemaphore.LockAsync();

        try
        {
            var hubConnection = _hubConnection;
            // Cleared before stopping, so ConnectionState reads Disconnected while the stop is in
            // progress.
            _hubConnection = null;

            if (hubConnection != null)
            {
                await hubConnection.StopAsync();
                await hubConnection.DisposeAsync();
            }

            RaiseConnectionStateChanged();
            op.Complete();
        }
        catch (Exception ex)
        {
            // The failure is recorded on the timing operation and not rethrown, so DisposeAsync
            // carries on.
            op.SetException(ex);
            op.Abandon();
        }
    }

    private void SubscribeToAllEventTypes()
    {
        // Found by name through reflection; if SubscribeTo is renamed or its signature changed,
        // AssertNotNull fails here at runtime.
        var subscribeToMethod = GetType().GetMethod("SubscribeTo", BindingFlags.NonPublic | BindingFlags.Instance)
            .AssertNotNull();

        // Scans the assembly that defines SignatureChangedEventV1 and keeps the types assignable
        // to IEvent.
        var types = typeof(SignatureChangedEventV1).Assembly.DefinedTypes
            .Where(t => typeof(IEvent).IsAssignableFrom(t))
            .ToArray();

        foreach (var type in types)
        {
            var genericSubscribeToMethod = subscribeToMethod.MakeGenericMethod(type);
            genericSubscribeToMethod.Invoke(this, []);
        }
    }

    private void SubscribeTo<TEvent>() where TEvent : IEvent
    {
        var exactType = typeof(TEvent);

        // The hub method name is the simple type name, so the server must send
        // SignatureChangedEventV1 under exactly "SignatureChangedEventV1".
        _hubConnection!.On<TEvent>(exactType.Name, OnEvent<TEvent>);
    }

    private async Task<object?> OnEvent<TEvent>(TEvent e)
        where TEvent : IEvent
    {
        var eventType = typeof(TEvent);

        // ToArray takes a snapshot, so subscribing or unsubscribing during the awaits below does
        // not change this dispatch.
        var subscribersOfExactType =
            _allSubscribers.OfType<IObserveEvent<TEvent>>().ToArray();

        var logContext = _logger.ForContext("ConnectionId", _hubConnection!.ConnectionId);
        
        logContext.Verbose("Received {EventType} via SignalR.", eventType.Name);

        if (subscribersOfExactType.None())
        {
            logContext.Verbose("There are currently no observers for {EventType}", eventType.Name);
        }

        // Subscribers run one after another; an exception from one stops the rest and propagates
        // out of this handler.
        foreach (var subscriber in subscribersOfExactType)
        {
            // subscribers can take 10 seconds to process a message.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));

            logContext.Verbose("Dispatching {EventType} to {SubscriberType}", eventType.Name,
                subscriber.GetType().Name);

            await subscriber.Apply(e, cts.Token);
        }

        return null;
    }

    /// <summary>
    /// Raised when the connection drops and automatic reconnect begins, so listeners see the
    /// Reconnecting state.
    /// </summary>
    private async Task OnHubConnectionReconnecting(Exception? ex)
    {
        await Task.CompletedTask;

        if (ex != null)
        {
            _logger.Error(ex, ex.Message);
        }

        RaiseConnectionStateChanged();
    }

    private async Task OnHubConnectionReconnected(string? connectionId)
    {
        await Task.CompletedTask;

        RaiseConnectionStateChanged();
    }

    /// <summary>
    /// Also raised after StopAsync, with a null exception.
    /// </summary>
    private async Task OnHubConnectionClosed(Exception? ex)
    {
        await Task.CompletedTask;

        if (ex != null)
        {
            _logger.Error(ex, ex.Message);
        }

        RaiseConnectionStateChanged();
    }

    /// <summary>
    /// Reports the state as read at the moment of raising, which is Disconnected when no connection
    /// object exists.
    /// </summary>
    private void RaiseConnectionStateChanged()
    {
        ConnectionStateChanged?.Invoke(ConnectionState);
    }
}
