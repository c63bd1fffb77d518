/*
 * Registers one shared AlertCollection for IAlertCollection, so every consumer sees the same alert
 * list and change event.
 */
using Microsoft.Extensions.DependencyInjection;
using NorreVio.App.Client.Services.Alerts;

namespace NorreVio.App.Client.ServiceProviderModules;

public class AlertsModule : ServiceCollectionModule
{
    public override void Register(IServiceCollection services)
    {
        services.AddSingleton<IAlertCollection, AlertCollection>();
    }
}
