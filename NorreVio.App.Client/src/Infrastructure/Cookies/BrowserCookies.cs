/*
 * Reads and writes browser cookies through synchronous JavaScript interop calls to functions under
 * BrowserCookies on the page. The indexer getter fetches the whole cookie string on every read and
 * parses it into a dictionary. The setter writes a value, or removes the cookie when given null.
 */
using Serilog;
using Microsoft.JSInterop;

namespace NorreVio.App.Client.Infrastructure.Cookies;

public class BrowserCookies
{
    private readonly IJSInProcessRuntime _jSRuntime;
    private readonly ILogger _logger;

    public BrowserCookies(IJSRuntime jSRuntime, ILogger logger)
    {
        _logger = logger;
        // The cast throws InvalidCastException unless the runtime is in-process, and the
        // synchronous Invoke calls below depend on it.
        _jSRuntime = (IJSInProcessRuntime)jSRuntime;
    }

    public string? this[string key]
    {
        get
        {
            // For example "a=1; b=; c" parses to a="1" and b="", and c is dropped for lacking a
            // value; with "a=1; a=2" DistinctBy keeps the first a.
            var cookies = _jSRuntime.Invoke<string>("BrowserCookies.getAll")
                .Split(";", StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .Select(s => s.Split("="))
                .Where(tokens => tokens.Length == 2)
                .Select(tokens => new KeyValuePair<string, string>(tokens[0], tokens[1]))
                .DistinctBy(kvp => kvp.Key)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            if (cookies.TryGetValue(key, out var value))
            {
                // An empty cookie reads as absent, so "b=" returns null.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _logger.Verbose("Retrieved value for {Key} but it was null or whitespace. Returning null.", key);
                    return null;
                }

                _logger.Verbose("Retrieved value for cookie {Key}", key);
                return value;
            }

            _logger.Verbose("No value for cookie {Key}", key);
            return null;
        }
        set
        {
            // Only null removes; an empty string is written, and it then reads back as null.
            if (value != null)
            {
                _logger.Verbose("Setting cookie {Key}", key);
                _jSRuntime.InvokeVoid("BrowserCookies.set", key, value);
                return;
            }

            _logger.Verbose("Clearing cookie {Key}", key);
            _jSRuntime.InvokeVoid("BrowserCookies.remove", key);
        }
    }

    public async Task ClearAll()
    {
        await Task.CompletedTask;

        _ = _jSRuntime.Invoke<string>("BrowserCookies.clearAll");
    }
}
