/*
 * Registers ScreenDimensions as a singleton and, when required services are activated, resolves it
 * so the instance is built then rather than on first injection.
 */
using Microsoft.Extensions.DependencyInjection;
using NorreVio.App.Client.Infrastructure;
using System;

namespace NorreVio.App.Client.ServiceProviderModules;

public class ScreenDimensionsModule : IServiceCollectionModule
{
    public void Register(IServiceCollection services)
    {
        services.AddSingleton<ScreenDimensions>();
    }

    /// <summary>
    /// The resolved instance is discarded; resolving only forces the singleton to be constructed.
    /// </summary>
    public void ActivateRequiredServices(IServiceProvider serviceProvider)
    {
        serviceProvider.GetRequiredService<ScreenDimensions>();
    }
}
