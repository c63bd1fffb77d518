/*
 * Registers every concrete IStateStore type in this assembly as a singleton of its own type, then
 * resolves each one during activation so all stores exist before first use.
 */
using NorreVio.App.Client.Infrastructure.State;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;

namespace NorreVio.App.Client.ServiceProviderModules;

public class StateStoresModule : ServiceCollectionModule
{
    /// <summary>
    /// Scanned once, when the class is first used; Register and ActivateRequiredServices both walk
    /// this same list.
    /// </summary>
    public static IReadOnlyCollection<TypeInfo> StateStoreTypes { get; } = typeof(StateStoresModule).Assembly.DefinedTypes.Where(t => !t.IsAbstract).Where(t => typeof(IStateStore).IsAssignableFrom(t)).ToArray();

    public override void Register(IServiceCollection services)
    {
        foreach (var type in StateStoreTypes)
            services.AddSingleton(type, type);
    }

    public override void ActivateRequiredServices(IServiceProvider serviceProvider)
    {
        foreach (var type in StateStoreTypes)
            serviceProvider.GetRequiredService(type);
    }
}
