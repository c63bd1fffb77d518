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
        // This registration and the Lazy below each call Create separately. The Lazy therefore
        // yields a different client instance from the IApiClient singleton.
        services.AddSingleton<IApiClient>(sp => sp.GetRequiredService<ApiClientFactory>().Create());
        // The Lazy defers Create until Value is first read, so consumers can avoid building the
        // client when they are constructed.
        services.AddSingleton(sp => new Lazy<IApiClient>(() => sp.GetRequiredService<ApiClientFactory>().Create()));
    }
}
