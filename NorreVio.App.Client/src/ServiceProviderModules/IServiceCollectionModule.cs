/*
 * A registration module that adds services, then activates required ones from the built provider.
 */
namespace NorreVio.App.Client.ServiceProviderModules;

public interface IServiceCollectionModule
{
    void Register(IServiceCollection services);
    void ActivateRequiredServices(IServiceProvider serviceProvider);
}
