/*
 * Callback signature for reporting new screen dimensions as a Size.
 */
namespace NorreVio.App.Client.Infrastructure;

public delegate void ScreenDimensionsChanged(Size dimensions);
