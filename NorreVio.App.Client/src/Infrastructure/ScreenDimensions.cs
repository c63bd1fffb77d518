/*
 * Keeps the browser window size in the static Dimensions property, shared by every instance. The
 * constructor queries the size once through synchronous JS interop, and OnWindowResized is exposed
 * to JavaScript under its JSInvokable identifier; both paths store the size and raise
 * DimensionsChanged.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Drawing;

namespace NorreVio.App.Client.Infrastructure;

public class ScreenDimensions
{
  public ScreenDimensions(IJSRuntime jSRuntime)
  {
    // The cast throws if the runtime is not in-process, which the synchronous Invoke below needs.
    IJSInProcessRuntime jsInProcessRuntime = (IJSInProcessRuntime)jSRuntime;
    // Runs off the constructor; a failure is only logged, leaving Dimensions at its previous value
    // (0×0 until first set).
    Task.Run(async () =>
    {
      var logger = Serilog.Log.Logger.ForContext<ScreenDimensions>();
      try
      {
        var dimensions = jsInProcessRuntime.Invoke<Size>("window.ScreenDimensions.queryDimensions");
        logger.Verbose("Fetched screen dimensions ({Width}, {Height})", dimensions.Width, dimensions.Height);
        // Goes through the JavaScript entry point so the first size also raises DimensionsChanged.
        await OnWindowResized(dimensions.Width, dimensions.Height);
      }
      catch (Exception exception)
      {
        logger.Error(exception, "Failed to fetch screen dimensions");
      }
    });
  }

  public static Size Dimensions { get; private set; }

  [JSInvokable("NorreVio.App.Client.Infrastructure.ScreenDimensions.OnWindowResized")]
  public static async Task OnWindowResized(int width, int height)
  {
    await Task.CompletedTask;
    Dimensions = new Size(width, height);
    Serilog.Log.Logger.ForContext<ScreenDimensions>().Verbose("Screen resized to {Width}, {Height}", Dimensions.Width, Dimensions.Height);
    DimensionsChanged?.Invoke(Dimensions);
  }

  public static event ScreenDimensionsChanged? DimensionsChanged;
}
