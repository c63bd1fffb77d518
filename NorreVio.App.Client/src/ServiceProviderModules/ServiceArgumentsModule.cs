/*
 * Scans this module's own assembly for concrete types implementing IServiceArguments and registers
 * each as a singleton of its own type, logging each name at verbose level.
 */
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using NorreVio.App.Client.Infrastructure;
using System.Linq;
using System.Reflection;

namespace NorreVio.App.Client.ServiceProviderModules;

public class ServiceArgumentsModule : ServiceCollectionModule
{
    public override void Register(IServiceCollection services)
    {
        foreach (var type in GetType().Assembly.DefinedTypes.Where(t => !t.IsAbstract).Where(t => typeof(IServiceArguments).IsAssignableFrom(t)).ToArray())
        {
            Log.Verbose("Registering {ServiceArguments}", type.Name);
            services.AddSingleton(type, type);
        }
    }
}
