/*
 * Groups the API client and the base store arguments that OrganizationsStateStore receives,
 * passing the latter on to StateStoreBase.
 */
using NorreVio.Api.Client;

namespace NorreVio.App.Client.Infrastructure.State;

public class OrganizationStateStoreArgs(
    IApiClient apiClient,
    StateStoreBaseArgs stateStoreBaseArgs
) : IServiceArguments
{
    public IApiClient ApiClient { get; } = apiClient;
    public StateStoreBaseArgs StateStoreBaseArgs { get; } = stateStoreBaseArgs;
}
