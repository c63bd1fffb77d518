/*
 * Registers every concrete IValueProvider type in this assembly as a singleton of its own type;
 * unlike the state stores, they are created only when first resolved.
 */
using NorreVio.App.Client.CascadingValueProviders;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorreVio.App.Client.ServiceProviderModules;

public class ValueProvidersModule : ServiceCollectionModule
{
    public static IReadOnlyCollection<TypeInfo> ValueProviderTypes { get; } = typeof(ValueProvidersModule).Assembly.DefinedTypes.Where(t => !t.IsAbstract).Where(t => typeof(IValueProvider).IsAssignableFrom(t)).ToArray();

    public override void Register(IServiceCollection services)
    {
        foreach(var type in ValueProviderTypes)
            services.AddSingleton(type, type);
    }
}
