/*
 * Keeps a client-side copy of the signed-in user's organizations and their memberships, applied
 * discounts, standing and plan usage, filled by API requests and kept current by the observed
 * organization events. On sign-in it shows the organizations cached in local storage first, then
 * replaces them with the server list and saves that list back. Reads such as Organization and
 * MembershipsFor return what is held now and start a background fetch through the matching Bump
 * method. Each fetch takes one shared semaphore, checks whether the data is already held and sends
 * a request only if it is not. Every change ends in RaiseStateHasChanged and, where one fits, an
 * organization event for listeners.
 */
using System.Collections.Concurrent;
using Blazored.LocalStorage;
using Nito.AsyncEx;
using Serilog;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Billing;
using NorreVio.Api.Contracts.Organizations.Members;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.App.Client.Infrastructure.State;

public class OrganizationsStateStore
    : StateStoreBase,
        IObserveEvent<OrganizationCreatedEventV1>,
        IObserveEvent<OrganizationChangedEventV1>,
        IObserveEvent<OrganizationPlanChangedEventV1>,
        IObserveEvent<OrganizationDiscountsChangedEventV1>,
        IObserveEvent<OrganizationDeletedEventV1>,
        IObserveEvent<OrganizationMembershipChangedEventV1>
{
    /// <summary>
    /// Combined with CacheSchemaVersion through CacheKey, so sign-in and sign-out address the same
    /// local storage entry.
    /// </summary>
    private const string CacheName = "organizations";
    private const int CacheSchemaVersion = 1;
    private readonly ILocalStorageService _localStorage;
    private readonly IApiClient _apiClient;
    private readonly ILogger _logger;
    private readonly PersonStateStore _personStateStore;
    private readonly ConcurrentDictionary<Guid, IReadOnlyCollection<string>> _appliedDiscountsByOrganization = new();
    private readonly ConcurrentDictionary<Guid, OrganizationMembershipDto> _organizationMemberships = new();
    /// <summary>
    /// Records the organizations whose memberships have been fetched. This is needed because
    /// _organizationMemberships is keyed by membership Id, so an empty or missing set for an
    /// organization cannot show whether a fetch already happened.
    /// </summary>
    private readonly ConcurrentSet<Guid> _organizationMembershipsFetched = new();
    private readonly ConcurrentDictionary<Guid, OrganizationReadDto> _organizations = new();
    private readonly ConcurrentDictionary<Guid, PlanUsageDto> _planUsageByOrganization = new();

    /// <summary>
    /// One gate shared by every fetch kind and by sign-out. All fetches therefore run one at a
    /// time, and a sign-out clear cannot interleave with a fetch writing its result.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);
    /// <summary>
    /// Filled together with _planUsageByOrganization from one standing response, so a key here
    /// marks both values as fetched.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, decimal> _standingsByOrganization = new();

    /// <summary>
    /// Only the base arguments are taken from args; the API client comes from its own parameter.
    /// </summary>
    public OrganizationsStateStore(
        IApiClient apiClient,
        OrganizationStateStoreArgs args,
        PersonStateStore personStateStore,
        ILogger logger,
        ILocalStorageService localStorage
    )
        : base(args.StateStoreBaseArgs)
    {
        _localStorage = localStorage;
        _apiClient = apiClient;
        _personStateStore = personStateStore;
        _logger = logger;
    }

    /// <summary>
    /// Builds a new array sorted by Name on each read, so callers get a snapshot that later events
    /// do not change.
    /// </summary>
    public IReadOnlyCollection<OrganizationReadDto> Organizations =>
        _organizations.Values.OrderBy(o => o.Name).ToArray();

    /// <summary>
    /// A snapshot across all organizations, in no set order.
    /// </summary>
    public IReadOnlyCollection<OrganizationMembershipDto> Memberships => _organizationMemberships.Values.ToArray();

    /// <summary>
    /// The awaited completed task adds no wait, so the update runs synchronously before the
    /// returned task completes.
    /// </summary>
    public async Task Apply(OrganizationChangedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        Apply(e.Organization);
    }

    /// <summary>
    /// Raised once for an organization that was not held before, and followed by
    /// OrganizationChanged for the same organization.
    /// </summary>
    public event OrganizationDelegate? OrganizationArrived;
    public event OrganizationDelegate? OrganizationChanged;
    public event OrganizationDelegate? OrganizationDiscountsChanged;
    public event OrganizationMembershipDelegate? OrganizationMembershipChanged;
    public event OrganizationStandingsDelegate? OrganizationStandingChanged;

    public async Task Apply(OrganizationCreatedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        Apply(e.Organization);
    }

    /// <summary>
    /// Drops the organization and everything keyed by it, including every membership whose
    /// OrganizationId matches.
    /// </summary>
    public async Task Apply(OrganizationDeletedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        _organizations.TryRemove(e.OrganizationId, out _);
        _appliedDiscountsByOrganization.TryRemove(e.OrganizationId, out _);
        _organizationMemberships.RemoveAll(m => m.Value.OrganizationId == e.OrganizationId);
        _planUsageByOrganization.TryRemove(e.OrganizationId, out _);
        _standingsByOrganization.TryRemove(e.OrganizationId, out _);
        RaiseStateHasChanged();
    }

    public async Task Apply(OrganizationDiscountsChangedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;

        // Dropping the entry makes this bump fetch again; the fetch raises OrganizationDiscountsChanged.
        _appliedDiscountsByOrganization.TryRemove(e.OrganizationId, out _);
        BumpAppliedDiscounts(e.OrganizationId);
        // Looking the organization up also bumps its fetch. If it is not held yet, no event is
        // raised here.
        var organization = Organization(e.OrganizationId);

        if (organization is null)
        {
            return;
        }

        // Raised now with whatever discounts are held at this moment, and raised again by
        // FetchAppliedDiscounts once the new list is stored.
        OrganizationDiscountsChanged?.Invoke(organization);

        RaiseStateHasChanged();
    }

    public async Task Apply(OrganizationMembershipChangedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        Apply(e.Membership);
    }

    public async Task Apply(OrganizationPlanChangedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;

        // Updates the organization first, raising OrganizationChanged, before usage and standing
        // are fetched again.
        Apply(e.Organization);
        // Usage is dropped and replaced when the standing fetch returns, because that response
        // carries both values. Standing is removed first, so this bump fetches again.
        _planUsageByOrganization.TryRemove(e.OrganizationId, out _);
        _standingsByOrganization.TryRemove(e.OrganizationId, out _);
        BumpStandings(e.OrganizationId);

        RaiseStateHasChanged();
    }

    /// <summary>
    /// Returns what is held now. For a missing organization this returns null, and the background
    /// fetch adds it later, raising OrganizationArrived.
    /// </summary>
    public OrganizationReadDto? Organization(Guid organizationId)
    {
        BumpOrganization(organizationId);
        _organizations.TryGetValue(organizationId, out var organization);
        return organization;
    }

    /// <summary>
    /// Filters all held memberships by organization. An early call can return an empty set while
    /// FetchMemberships is still running.
    /// </summary>
    public IReadOnlyCollection<OrganizationMembershipDto> MembershipsFor(Guid organizationId)
    {
        BumpMemberships(organizationId);
        return Memberships.Where(m => m.OrganizationId == organizationId).ToArray();
    }

    /// <summary>
    /// Starts no fetch. Usage appears only after BumpStandings or a plan change has loaded the
    /// standing.
    /// </summary>
    public PlanUsageDto? PlanUsageFor(Guid organizationId)
    {
        _planUsageByOrganization.TryGetValue(organizationId, out var usage);
        return usage;
    }

    public decimal? StandingFor(Guid organizationId)
    {
        // Null until standing is fetched, so an unloaded standing is not read as a real 0.
        return _standingsByOrganization.TryGetValue(organizationId, out var standing) ? standing : null;
    }

    /// <summary>
    /// Also starts no fetch, so an empty collection means either that there are no discounts or
    /// that none have been fetched yet.
    /// </summary>
    public IReadOnlyCollection<string> AppliedDiscountsFor(Guid organizationId)
    {
        _appliedDiscountsByOrganization.TryGetValue(organizationId, out var discounts);
        return discounts ?? [];
    }

    /// <summary>
    /// Cached organizations are applied before the request so the list shows at once; the server
    /// list then replaces them.
    /// </summary>
    protected override async Task OnSignedIn(CancellationToken cancellationToken)
    {
        var cacheKey = CacheKey(CacheName, CacheSchemaVersion);

        var cached = await LoadCache<OrganizationReadDto[]>(_localStorage, cacheKey);
        var hydratedIds = cached?.Select(o => o.Id).ToArray() ?? [];

        if (cached is not null)
        {
            Apply(cached);
        }

        var response = await _apiClient.Request(
            new FetchOrganizationsRequestV1(),
            cancellationToken: cancellationToken
        );

        // Only organizations that came from the cache and are missing from the server list are
        // removed. Example: the cache holds A and B and the server returns B and C, so A is
        // removed, B is replaced and raises OrganizationChanged, and C raises OrganizationArrived.
        var freshIds = response.Organizations.Select(o => o.Id).ToHashSet();

        foreach (var id in hydratedIds.Where(id => !freshIds.Contains(id)))
        {
            _organizations.TryRemove(id, out _);
        }

        Apply(response.Organizations);

        // The fresh server list overwrites the cache for the next sign-in.
        await SaveCache(_localStorage, cacheKey, response.Organizations);
    }

    protected override async Task OnSignedOut(CancellationToken cancellationToken)
    {
        // Everything held for the user is cleared, fetched markers too, so the next user fetches
        // from scratch.
        using var mutex = await _semaphore.LockAsync(cancellationToken);

        await ClearCache(_localStorage, CacheKey(CacheName, CacheSchemaVersion));
        _organizations.Clear();
        _appliedDiscountsByOrganization.Clear();
        _organizationMemberships.Clear();
        _organizationMembershipsFetched.Clear();
        _planUsageByOrganization.Clear();
        _standingsByOrganization.Clear();
    }

    /// <summary>
    /// Returns at once. Guid.Empty is ignored, so an unset id never reaches the API.
    /// </summary>
    public void BumpOrganization(Guid organizationId)
    {
        if (organizationId == Guid.Empty)
        {
            return;
        }

        // Fire and forget with no cancellation. An exception from the request is logged.
        FetchInBackground(() => FetchOrganization(organizationId, CancellationToken.None),
            "Could not fetch organization {OrganizationId}.", organizationId);
    }

    private async Task FetchOrganization(Guid organizationId, CancellationToken cancellationToken)
    {
        using var mutex = await _semaphore.LockAsync(cancellationToken);

        // Checked after the lock is taken, so when several bumps for one id queue together only
        // the first sends a request and the later ones find the organization held.
        if (_organizations.ContainsKey(organizationId))
        {
            _logger.Verbose(
                "We've already fetched organization {OrganizationId}. Not re-fetching - updates will arrive via SignalR.",
                organizationId
            );

            return;
        }

        var response = await _apiClient.Request(
            new FetchOrganizationRequestV1(organizationId),
            cancellationToken: cancellationToken
        );

        Apply(response.Organization);
    }

    /// <summary>
    /// Unlike BumpOrganization, this always sends a request and waits for it, without the shared
    /// lock or the already-held check. Any failure reaches the caller.
    /// </summary>
    public async Task Refresh(Guid organizationId, CancellationToken cancellationToken = default)
    {
        var response = await _apiClient.Request(
            new FetchOrganizationRequestV1(organizationId),
            cancellationToken: cancellationToken
        );

        Apply(response.Organization);
    }

    public void BumpMemberships(Guid organizationId)
    {
        if (organizationId == Guid.Empty)
        {
            return;
        }

        FetchInBackground(() => FetchMemberships(organizationId, CancellationToken.None),
            "Could not fetch memberships for organization {OrganizationId}.", organizationId);
    }

    private async Task FetchMemberships(Guid organizationId, CancellationToken cancellationToken)
    {
        using var mutex = await _semaphore.LockAsync(cancellationToken);

        // The organization is marked only once its memberships arrive, so a failed request is
        // tried again by the next bump.
        if (_organizationMembershipsFetched.Contains(organizationId))
        {
            _logger.Verbose(
                "We've already fetched memberships for organization {OrganizationId}. Not re-fetching - updates will arrive via SignalR.",
                organizationId
            );

            return;
        }

        var request = new FetchOrganizationMembershipsRequestV1(organizationId);
        var response = await _apiClient.Request(request, cancellationToken: cancellationToken);
        _organizationMembershipsFetched.Add(organizationId);
        var personIds = response.Memberships.Select(m => m.PersonId).ToArray();

        // Starts loading, in PersonStateStore, the people behind these memberships.
        _personStateStore.BumpPeople(personIds);

        Apply(response.Memberships.ToArray());
    }

    public void BumpAppliedDiscounts(Guid organizationId)
    {
        if (organizationId == Guid.Empty)
        {
            return;
        }

        FetchInBackground(() => FetchAppliedDiscounts(organizationId, CancellationToken.None),
            "Could not fetch applied discounts for {OrganizationId}.", organizationId);
    }

    /// <summary>
    /// An entry for the organization, even an empty list, counts as fetched. The discounts event
    /// removes the entry to force a new request.
    /// </summary>
    private async Task FetchAppliedDiscounts(Guid organizationId, CancellationToken cancellationToken)
    {
        using var mutex = await _semaphore.LockAsync(cancellationToken);

        if (_appliedDiscountsByOrganization.ContainsKey(organizationId))
        {
            _logger.Verbose(
                "We've already fetched applied discounts for {OrganizationId}. Not re-fetching - updates will arrive via SignalR.",
                organizationId
            );

            return;
        }

        var request = new FetchAppliedDiscountsRequestV1(organizationId);
        var response = await _apiClient.Request(request, cancellationToken: cancellationToken);

        _appliedDiscountsByOrganization[organizationId] = response.Discounts;
        // Listeners are invoked while the semaphore is still held, so any fetch they start waits
        // until this one releases the lock.
        if (_organizations.TryGetValue(organizationId, out var organization)) OrganizationDiscountsChanged?.Invoke(organization);

        RaiseStateHasChanged();
    }

    public void BumpStandings(Guid organizationId)
    {
        if (organizationId == Guid.Empty)
        {
            return;
        }

        FetchInBackground(() => FetchStandings(organizationId, CancellationToken.None),
            "Could not fetch standings for {OrganizationId}.", organizationId);
    }

    /// <summary>
    /// One GoodStandingRequestV1 response fills both the standing and the plan usage.
    /// </summary>
    private async Task FetchStandings(Guid organizationId, CancellationToken cancellationToken)
    {
        using var mutex = await _semaphore.LockAsync(cancellationToken);

        if (_standingsByOrganization.ContainsKey(organizationId))
        {
            _logger.Verbose(
                "We've already fetched standings for {OrganizationId}. Not re-fetching - updates will arrive via SignalR.",
                organizationId
            );

            return;
        }

        var request = new GoodStandingRequestV1(organizationId);
        var response = await _apiClient.Request(request, cancellationToken: cancellationToken);

        _standingsByOrganization[organizationId] = response.Standing;
        
        _planUsageByOrganization[organizationId] = response.PlanUsage;
        // Listeners receive the id, usage and standing directly, so they need not read the store.
        OrganizationStandingChanged?.Invoke(organizationId, response.PlanUsage, response.Standing);

        RaiseStateHasChanged();
    }

    /// <summary>
    /// Keeps at most one membership per organization and person: any earlier entry for that pair is
    /// removed even when its Id differs, then the new one is stored under its own Id. Example: a
    /// membership of person P in organization O held under Id 1, followed by one under Id 2, leaves
    /// only Id 2. BumpOrganization then loads the referenced organization if it is not held.
    /// </summary>
    private void Apply(params OrganizationMembershipDto[] memberships)
    {
        foreach (var membership in memberships)
        {
            _organizationMemberships.RemoveAll(kvp =>
                kvp.Value.OrganizationId == membership.OrganizationId && kvp.Value.PersonId == membership.PersonId
            );

            _organizationMemberships[membership.Id] = membership;

            BumpOrganization(membership.OrganizationId);
            OrganizationMembershipChanged?.Invoke(membership);
        }

        RaiseStateHasChanged();
    }

    /// <summary>
    /// A new organization raises OrganizationArrived and then OrganizationChanged; one that is
    /// already held raises only OrganizationChanged.
    /// </summary>
    private void Apply(params OrganizationReadDto[] organizations)
    {
        organizations
            .Where(o => !_organizations.ContainsKey(o.Id))
            .ToArray()
            .Do(o => _organizations[o.Id] = o)
            .Do(o => OrganizationArrived?.Invoke(o))
            .Done();

        // Every organization is written again, so this second pass also covers the new ones.
        organizations
            .Do(o => _organizations[o.Id] = o)
            .Do(o => OrganizationChanged?.Invoke(o))
            .Done();

        RaiseStateHasChanged();
    }

    public override async ValueTask DisposeAsync()
    {
        // The gate is disposed first. A fetch still waiting on it fails, and its error is logged.
        _semaphore.Dispose();

        await base.DisposeAsync();
    }
}
