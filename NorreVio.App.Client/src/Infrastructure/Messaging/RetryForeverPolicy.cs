using Microsoft.AspNetCore.SignalR.Client;

namespace NorreVio.App.Client.Infrastructure.Messaging;

/// <summary>
///     A push client reconnects forever: a notification connection that gives up
///     leaves the user unable to receive anything until the page reloads, and it
///     has to recover on its own after the network drops.
/// </summary>
internal class RetryForeverPolicy : IRetryPolicy
{
    private static readonly TimeSpan _maxDelay = TimeSpan.FromSeconds(10);

    public TimeSpan? NextRetryDelay(RetryContext retryContext)
    {
        // Delay grows by one second per attempt, starting at zero: 0 s, 1 s, 2 s, and so on.
        var delay = TimeSpan.FromSeconds(retryContext.PreviousRetryCount);
        // Capped at ten seconds from the eleventh retry onward; returning null would stop
        // retrying, which this never does.
        return delay > _maxDelay ? _maxDelay : delay;
    }
}
