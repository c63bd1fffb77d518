using Microsoft.Extensions.DependencyInjection;
using NorreVio.Api.Client;
using System;

namespace NorreVio.App.Client.ServiceProviderModules;

public class ApiClientModule : ServiceCollectionModule
{
    public override void Register(IServiceCollection services)
    {
        services.AddSingleton<ApiClientSerializer>();
        services.AddSingleton<ApiClientFactory>();
        services.AddSingleton<IApiClient>(sp => sp.GetRequiredService<ApiClientFactory>().Create());
        // The Lazy defers resolving the IApiClient singleton until Value is first read, so consumers
        // can avoid building the client when they are constructed, and share that one instance.
        services.AddSingleton(sp => new Lazy<IApiClient>(() => sp.GetRequiredService<IApiClient>()));
    }
}
