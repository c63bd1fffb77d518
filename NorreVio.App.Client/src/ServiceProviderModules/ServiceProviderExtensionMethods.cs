/*
 * Finds every concrete IServiceCollectionModule in the given assemblies, creates one instance of
 * each and lets each register its services. The instances are kept in a static field, so after the
 * provider is built the same modules can resolve services they want created eagerly.
 * RegisterAssemblyModules must therefore run before ActivateRequiredServices.
 */
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using NorreVio.Common.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorreVio.App.Client.ServiceProviderModules;

internal static class ServiceProviderExtensionMethods
{
    private static IReadOnlyCollection<IServiceCollectionModule>? _modules;

    public static void RegisterAssemblyModules(this IServiceCollection services, params Assembly[] assemblies)
    {
        // Activator.CreateInstance needs a parameterless constructor on each module; a second call
        // replaces the stored module list.
        _modules = assemblies
            .SelectMany(a => a.DefinedTypes)
            .Where(t => !t.IsAbstract)
            .Where(t => typeof(IServiceCollectionModule).IsAssignableFrom(t))
            .Select(Activator.CreateInstance)
            .Cast<IServiceCollectionModule>()
            .ToArray();

        _modules
            .Do(m => Log.Verbose("Registering {ServiceProviderModule}", m.GetType().Name))
            .Do(m => m.Register(services))
            .Done();
    }

    public static void ActivateRequiredServices(this IServiceProvider serviceProvider)
    {
        if (_modules == null)
            throw new InvalidOperationException("You must first call RegisterAssemblyModules.");

        _modules
            .Do(m => m.ActivateRequiredServices(serviceProvider))
            .Done();
    }
}
