/*
 * Checks the client's startup. Every state store, value provider and argument type the modules
 * list must resolve from the started services. The SignalR message pump must also dispose while
 * its connect loop keeps retrying.
 */
using Microsoft.Extensions.DependencyInjection;
using NorreVio.App.Client;
using NorreVio.App.Client.Infrastructure;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.App.Client.ServiceProviderModules;

namespace NorreVio.Tests.Client;

public class StartTests
{
    [Fact]
    public async Task Modules_register_every_state_store_value_provider_and_argument_type_so_each_resolves()
    {
        await using var client = new ClientHarness();

        client.Start();

        // Found by reflection, so a new argument type is covered without editing this test.
        var argumentTypes = typeof(Program).Assembly.DefinedTypes
            .Where(t => !t.IsAbstract && typeof(IServiceArguments).IsAssignableFrom(t));
        foreach (var type in StateStoresModule.StateStoreTypes.Concat(ValueProvidersModule.ValueProviderTypes).Concat(argumentTypes))
            Assert.NotNull(client.Services.GetRequiredService(type));
        // Guards against the loop passing on empty lists.
        Assert.NotEmpty(StateStoresModule.StateStoreTypes);
        Assert.NotEmpty(ValueProvidersModule.ValueProviderTypes);
    }

    [Fact]
    public async Task The_message_pump_disposes_while_its_hub_is_unreachable_and_the_connect_loop_retries()
    {
        await using var client = new ClientHarness();
        var pump = ActivatorUtilities.CreateInstance<SignalRMessagePump>(client.Services);

        await pump.StartAsync();
        // Gives the connect loop time to attempt and retry before disposal.
        await Task.Delay(TimeSpan.FromSeconds(1.5));

        // The 5 s limit turns a hang in disposal into a failure.
        await pump.DisposeAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(5));
    }
}
