/*
 * Base for modules that only register services; ActivateRequiredServices does nothing unless a
 * module overrides it.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace NorreVio.App.Client.ServiceProviderModules;

public abstract class ServiceCollectionModule : IServiceCollectionModule
{
    public abstract void Register(IServiceCollection services);

    public virtual void ActivateRequiredServices(IServiceProvider serviceProvider)
    {
    }
}
