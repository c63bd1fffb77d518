/*
 * Keeps the current page title, sends it with the app-name prefix to the browser through a
 * JavaScript call, then raises an event so listeners can re-render.
 */
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace NorreVio.App.Client.Services;

public class PageTitle
{
    private readonly IJSRuntime _jsRuntime;

    public PageTitle(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public string Title { get; private set; }

    /// <summary>
    /// With Title "Plans" the browser shows "NorreVio | Plans".
    /// </summary>
    public string BrowserTitle => $"NorreVio | {Title}";

    public event Action StateHasChanged;

    public async Task Set(string title)
    {
        Title = title;

        await _jsRuntime.InvokeVoidAsync("PageTitle.set", BrowserTitle);

        // Listeners are told only after the JavaScript call completes; if that call throws, no
        // event is raised.
        StateHasChanged?.Invoke();
    }
}
