/*
 * Keeps an in-memory list of plans in step with the sign-in state. On sign-in it fetches the plans
 * from the API and replaces the list; on sign-out it empties the list. After either change it
 * calls the base store's change notification so that listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Plans;
using NorreVio.App.Client.Infrastructure.State;

namespace NorreVio.App.Client.Services.Plans;

/// <summary>
/// Holds the plans, fetched when the person signs in and cleared when she signs out.
/// </summary>
public class PlanStateStore : StateStoreBase
{
    readonly IApiClient _apiClient;

    readonly List<PlanDto> _plans = new List<PlanDto>();

    public PlanStateStore(IApiClient apiClient, StateStoreBaseArgs args)
        : base(args)
    {
        this._apiClient = apiClient;
    }

    public IReadOnlyCollection<PlanDto> Plans => this._plans;

    protected override async Task OnSignedIn(CancellationToken cancellationToken)
    {
        var response = await this._apiClient.Request(
            new FetchPlansRequestV1(),
            cancellationToken);

        // The list is cleared only after the fetch returns, so a failed or cancelled request
        // leaves the previous plans in place.
        this._plans.Clear();

        this._plans.AddRange(response.Plans);

        RaiseStateHasChanged();
    }

    protected override async Task OnSignedOut(CancellationToken cancellationToken)
    {
        await Task.CompletedTask;

        this._plans.Clear();

        RaiseStateHasChanged();
    }
}
