/*
 * Shows an indicator with a tooltip when the API reports a server version different from this
 * client assembly's version. The constructor reads the client name and version from the assembly.
 * OnInitialized starts a background loop that requests the server version about every minute and
 * re-renders after each successful reply. DisposeAsync cancels the loop and waits for it before
 * releasing the token source. Rendering depends only on whether the two versions differ.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Common.ExtensionMethods;
using NorreVio.App.Client.Pages;

namespace NorreVio.App.Client.Shared;

public class NewVersionNotification : SafeComponentBase, IAsyncDisposable
{
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly TimeSpan _pollInterval = TimeSpan.FromSeconds(60);
    private readonly string _clientName;
    private readonly Version _clientVersion;
    private          Version _serverVersion;
    private          Task    _workerTask = null!;

    public NewVersionNotification()
    {
        _cancellationTokenSource = new();
        var assemblyName = typeof(NewVersionNotification).Assembly.GetName();
        _clientName      = assemblyName.Name!;
        _clientVersion   = assemblyName.Version.AssertNotNull("Could not determine version of client assembly.");
        // Starting equal to the client version keeps the indicator hidden until a poll returns a
        // different version.
        _serverVersion   = _clientVersion;
    }

    [Inject]
    protected IApiClient ApiClient { get; set; } = null!;

    [Inject]
    protected Serilog.ILogger Logger { get; set; } = null!;

    private bool   IsVisible => _serverVersion != _clientVersion;
    private string ToolTip =>
        $"A new version of NorreVio ({_serverVersion}) is available. Refresh your browser to get the latest goodness!";

    public async ValueTask DisposeAsync()
    {
        // Cancelling first lets the loop leave its delay, and awaiting the worker before disposing
        // the source means the loop never touches a disposed token.
        _cancellationTokenSource.Cancel();
        await (_workerTask ?? Task.CompletedTask);
        _workerTask?.Dispose();
        _cancellationTokenSource.Dispose();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The loop runs on the thread pool, and its task is kept so DisposeAsync can wait for it.
        _workerTask = Task.Run(() => DoWork(_cancellationTokenSource.Token));
    }

    private async Task DoWork(CancellationToken cancellationToken)
    {
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var response = await ApiClient.Request(new AppVersionRequestV1(clientName: _clientName,
                        clientVersion: _clientVersion), cancellationToken: cancellationToken);
                    _serverVersion = response.ServerVersion;
                    // The loop runs off the renderer's synchronization context, so the re-render
                    // has to be marshalled through InvokeAsync.
                    await InvokeAsync(StateHasChanged);
                }
                catch (Exception ex)
                {
                    // Any failure of the request is logged and polling goes on. A cancellation
                    // raised inside the request also lands here, and the following Delay then
                    // throws on the cancelled token, which ends the loop through the outer catch.
                    Logger.Warning(ex, ex.Message);
                }

                await Task.Delay(_pollInterval, cancellationToken);
            }
        }
        catch (OperationCanceledException) { }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!IsVisible)
            return;

        // The span carries both a title and visually hidden text, so screen readers announce the
        // same message the tooltip shows.
        builder.OpenComponent<Tooltip>(0);
        builder.AddComponentParameter(1, "Title", ToolTip);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(3, "span");
            content.AddAttribute(4, "class", "ms-3");
            content.AddAttribute(5, "role", "status");
            content.AddAttribute(6, "title", ToolTip);
            content.AddMarkupContent(7, "<i class=\"bi bi-lightbulb text-info\"></i>\n            ");
            content.OpenElement(8, "span");
            content.AddAttribute(9, "class", "visually-hidden");
            content.AddContent(10, ToolTip);
            content.AddContent(11, "...");
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
