using Microsoft.Extensions.DependencyInjection;
using NorreVio.App.Client;
using NorreVio.App.Client.Infrastructure;
using NorreVio.App.Client.ServiceProviderModules;

namespace NorreVio.Tests.Client;

public class StartTests
{
    [Fact]
    public async Task Modules_register_every_state_store_value_provider_and_argument_type_so_each_resolves()
    {
        await using var client = new ClientHarness();

        client.Start();

        var argumentTypes = typeof(Program).Assembly.DefinedTypes
            .Where(t => !t.IsAbstract && typeof(IServiceArguments).IsAssignableFrom(t));
        foreach (var type in StateStoresModule.StateStoreTypes.Concat(ValueProvidersModule.ValueProviderTypes).Concat(argumentTypes))
            Assert.NotNull(client.Services.GetRequiredService(type));
        Assert.NotEmpty(StateStoresModule.StateStoreTypes);
        Assert.NotEmpty(ValueProvidersModule.ValueProviderTypes);
    }
}
