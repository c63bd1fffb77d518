using System.Threading;
using System.Threading.Tasks;

namespace NorreVio.App.Client.Pages;

public abstract class ComponentWithEventualInitialization : SafeComponentBase
{
    private readonly SemaphoreSlim _initializationSemaphore = new SemaphoreSlim(1, 1);
    private bool _isInitialized;

    // This method should run asynchronously, checking for resources, and return true when all 
    // resources are available to perform the rest of the initialization that this component requires to
    // render.
    protected abstract Task<bool> TryInitializeAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Initialization is retried on every parameter update until TryInitializeAsync first returns
    /// true.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await TryInitialize();
    }

    private async Task TryInitialize()
    {
        if (_isInitialized)
        {
            return;
        }

        // The 10-second limit covers both waiting for the semaphore and the initialization itself.
        // If the wait times out, WaitAsync throws OperationCanceledException to the caller.
        using var cts = new CancellationTokenSource(System.TimeSpan.FromSeconds(10));
        var ct = cts.Token;

        // The semaphore allows only one initialization attempt at a time for this component.
        await _initializationSemaphore.WaitAsync(ct);
        try
        {
            // We need to recheck because multiple requests may be queued up.
            if (_isInitialized)
            {
                return;
            }

            // A false result leaves the component uninitialized, with no error, so the next
            // parameter set tries again.
            if (await TryInitializeAsync(ct))
            {
                _isInitialized = true;
                // Requests a re-render now that the model exists, without waiting for another
                // parameter update.
                StateHasChanged();
            }
        }
        finally
        {
            _initializationSemaphore.Release();
        }
    }
}
