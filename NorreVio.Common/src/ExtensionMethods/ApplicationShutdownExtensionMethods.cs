/*
 * Disposes the instance when the process exits and returns it unchanged, so the call chains after
 * construction.
 */
using JetBrains.Annotations;

namespace NorreVio.Common.ExtensionMethods;

[PublicAPI]
public static class ApplicationShutdownExtensionMethods
{
    public static T DisposeOnProcessExit<T>(this T instance) where T : IDisposable
    {
        AppDomain.CurrentDomain.ProcessExit += (_, _) => { instance.Dispose(); };

        return instance;
    }
}
