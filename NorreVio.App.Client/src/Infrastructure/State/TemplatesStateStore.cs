/*
 * Keeps the client's stock and custom templates in memory, fills them from API fetches and push
 * events, and exposes sorted and availability-filtered views of them. At sign-in, stock templates
 * are loaded from a local-storage cache and then from the API; each load replaces the whole stock
 * set and the availability settings. Custom templates are fetched per organization in the
 * background whenever a person or organization is bumped. A semaphore and a fetched set keep that
 * to one request per organization per sign-in. Push events add, change or remove single templates
 * and raise the matching events plus a state change, and sign-out clears the cache, both template
 * maps and both fetch sets.
 */
using System.Collections.Concurrent;
using Blazored.LocalStorage;
using Nito.AsyncEx;
using NodaTime;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Templates;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.App.Client.Services.Templates;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.App.Client.Infrastructure.State;

public class TemplatesStateStore : StateStoreBase,
    IObserveEvent<StockTemplateChangedEventV1>,
    IObserveEvent<CustomTemplateCreatedEventV1>,
    IObserveEvent<CustomTemplateChangedEventV1>,
    IObserveEvent<CustomTemplateDeletedEventV1>
{
    private const string CacheName = "templates";
    private const int CacheSchemaVersion = 1;
    private readonly ILocalStorageService _localStorage;
    private readonly IClock _clock;
    private readonly IApiClient _apiClient;
    private readonly LoggedInPersonStateStore _loggedInPersonStateStore;
    private readonly PersonStateStore _personStateStore;
    /// <summary>
    /// Organizations whose custom-template request has returned during this sign-in; it is read and
    /// written only while the semaphore is held.
    /// </summary>
    private readonly ConcurrentSet<Guid> _alreadyFetchedByCustomer = new();
    /// <summary>
    /// Organizations whose custom templates have been applied, so callers can tell an empty list
    /// apart from one not yet fetched.
    /// </summary>
    private readonly ConcurrentSet<Guid> _loadedByCustomer = new();
    /// <summary>
    /// Stays Off until a cached or live stock response arrives, and sign-out does not reset it.
    /// </summary>
    private TemplateAvailabilitySettings _availabilitySettings = TemplateAvailabilitySettings.Off();
    private readonly ConcurrentDictionary<Guid, CustomTemplateDto> _customTemplates = new();
    /// <summary>
    /// A single permit makes concurrent bumps queue, so two bumps for the same organization cannot
    /// both pass the fetched check and request twice.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);
    private readonly ConcurrentDictionary<Guid, StockTemplateDto> _stockTemplates = new();

    public TemplatesStateStore(
        LoggedInPersonStateStore loggedInPersonStateStore,
        IApiClient apiClient,
        StateStoreBaseArgs args,
        PersonStateStore personStateStore,
        IClock clock,
        ILocalStorageService localStorage)
        : base(args)
    {
        _localStorage = localStorage;
        _loggedInPersonStateStore = loggedInPersonStateStore;
        _apiClient = apiClient;
        _personStateStore = personStateStore;
        _clock = clock;
        // Both subscriptions are removed when the store is disposed, so the longer-lived person
        // stores keep no reference to it.
        DoNowThen.UndoOnDispose(() => { loggedInPersonStateStore.LoggedInPersonChanged += OnLoggedInPersonChanged; },
            () => { loggedInPersonStateStore.LoggedInPersonChanged -= OnLoggedInPersonChanged; });
        DoNowThen.UndoOnDispose(() => { personStateStore.PersonArrived += OnPersonArrived; },
            () => { personStateStore.PersonArrived -= OnPersonArrived; });
    }

    public IReadOnlyCollection<StockTemplateDto> AllStockTemplates => TemplateOrdering.Sorted(_stockTemplates.Values);
    public IReadOnlyCollection<StockTemplateDto> StockTemplates => AvailableStockTemplates(Guid.Empty);

    public IReadOnlyCollection<StockTemplateDto> AvailableStockTemplates(Guid alsoIncludeTemplateId)
    {
        return TemplateOrdering.Sorted(TemplateOrdering.AvailableAt(_stockTemplates.Values, _clock.GetCurrentInstant(),
            _availabilitySettings, alsoIncludeTemplateId));
    }

    public bool IsAvailable(Guid templateId)
    {
        // A custom template or an unknown id counts as available; only a stock template is checked
        // against the current instant and the availability settings.
        return Template(templateId) is not StockTemplateDto stock ||
               stock.IsAvailableAt(_clock.GetCurrentInstant(), _availabilitySettings);
    }

    public TemplateWindowStatus? OutsideItsWindowButAvailable(TemplateDto template)
    {
        return template is StockTemplateDto stock
            ? TemplateOrdering.OutsideItsWindowButAvailable(stock, _clock.GetCurrentInstant(), _availabilitySettings)
            : null;
    }

    public IReadOnlyCollection<CustomTemplateDto> CustomTemplates => _customTemplates.Values.ToArray();

    public event CustomTemplateDelegate? CustomTemplateArrived;
    public event CustomTemplateDelegate? CustomTemplateChanged;

    private void OnLoggedInPersonChanged(PersonReadDto? person)
    {
        // A null person is ignored, so nothing is fetched when the logged-in person is cleared.
        if (person == null) return;
        BumpPerson(person.PersonId);
    }

    public IReadOnlyCollection<CustomTemplateDto> ForPerson(Guid personId)
    {
        // Starts a background fetch and returns at once with whatever is already held; the list
        // can grow later and is signalled through a state change. It is empty when the person is
        // unknown or has no personal organization.
        BumpPerson(personId);
        var personalOrganizationId = PersonalOrganizationIdOf(personId);
        return personalOrganizationId == null
            ? Array.Empty<CustomTemplateDto>()
            : TemplateOrdering.Sorted(CustomTemplates.Where(t => t.OwnerId == personalOrganizationId));
    }

    public bool HasLoadedCustomTemplatesFor(Guid organizationId)
    {
        return _loadedByCustomer.Contains(organizationId);
    }

    public bool HasLoadedCustomTemplatesForPerson(Guid personId)
    {
        return PersonalOrganizationIdOf(personId) is { } organizationId && HasLoadedCustomTemplatesFor(organizationId);
    }

    public IReadOnlyCollection<CustomTemplateDto> ForOrganization(Guid organizationId)
    {
        // An id that resolves to a person returns an empty list and starts no fetch.
        if (_personStateStore.Person(organizationId) != null) return Array.Empty<CustomTemplateDto>();
        BumpOrganization(organizationId);
        return TemplateOrdering.Sorted(CustomTemplates.Where(t => t.OwnerId == organizationId));
    }

    public TemplateDto? Template(Guid templateId)
    {
        // Custom templates are looked up first, so if an id is in both maps the custom template
        // wins.
        _customTemplates.TryGetValue(templateId, out var customTemplate);
        if (customTemplate is not null) return customTemplate;
        _stockTemplates.TryGetValue(templateId, out var stockTemplate);
        return stockTemplate;
    }

    public async Task Apply(CustomTemplateChangedEventV1 e, CancellationToken cancellationToken)
    {
        // Each handler does its work synchronously; awaiting a completed task only gives the
        // method its async signature.
        await Task.CompletedTask;
        Apply(e.Template);
    }

    public async Task Apply(CustomTemplateCreatedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        Apply(e.Template);
    }

    public async Task Apply(CustomTemplateDeletedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        // Deleting an id that is not held does nothing and raises no events.
        if (!_customTemplates.Remove(e.TemplateId, out var template)) return;
        CustomTemplateDeparted?.Invoke(template);
        RaiseStateHasChanged();
    }

    public async Task Apply(StockTemplateChangedEventV1 e, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        Apply(e.Template);
    }

    public event CustomTemplateDelegate? CustomTemplateDeparted;

    private void Apply(params StockTemplateDto[] stockTemplates)
    {
        // Stock templates are upserted by id and raise no per-template events, only a state
        // change.
        stockTemplates
            .Do(t => _stockTemplates[t.Id] = t)
            .Done();
        RaiseStateHasChanged();
    }

    private void Apply(params CustomTemplateDto[] customTemplates)
    {
        // ToArray captures the new ids before any are stored, so the filter is judged against the
        // keys that existed beforehand. The second pass then writes every template again and
        // raises Changed for each one, so a new template gets Arrived followed by Changed, while
        // an existing one gets only Changed.
        customTemplates.Where(t => !_customTemplates.ContainsKey(t.Id))
            .ToArray()
            .Do(t => _customTemplates[t.Id] = t)
            .Do(t => CustomTemplateArrived?.Invoke(t))
            .Done();
        customTemplates
            .Do(t => _customTemplates[t.Id] = t)
            .Do(t => CustomTemplateChanged?.Invoke(t))
            .Done();
        RaiseStateHasChanged();
    }

    private async Task RefreshStockTemplates(CancellationToken cancellationToken)
    {
        // Cached list first so the app can paint even before the network returns
        // it; we then refresh and let the live values override.
        var cacheKey = CacheKey(CacheName, CacheSchemaVersion);
        var cached = await this.LoadCache<FetchStockTemplatesResponseV1>(_localStorage, cacheKey);
        // The cache is applied only when both parts are present; a different schema version reads
        // a different key and so finds nothing.
        if (cached?.Templates is not null && cached.Availability is not null) ApplyStockTemplates(cached);

        // If the request throws, the cached values stay applied and the cache is not overwritten.
        var response = await _apiClient.Request(new FetchStockTemplatesRequestV1(), cancellationToken);
        ApplyStockTemplates(response);
        await this.SaveCache(_localStorage, cacheKey, response);
    }

    private void ApplyStockTemplates(FetchStockTemplatesResponseV1 response)
    {
        // Clearing first means stock templates missing from a response are dropped, not kept.
        _stockTemplates.Clear();
        foreach (var template in response.Templates) _stockTemplates[template.Id] = template;
        _availabilitySettings = response.Availability;
        RaiseStateHasChanged();
    }

    public void BumpPerson(Guid personId)
    {
        if (PersonalOrganizationIdOf(personId) is { } organizationId) BumpOrganization(organizationId);
    }

    private Guid? PersonalOrganizationIdOf(Guid personId)
    {
        if (personId == Guid.Empty) return null;
        var organizationId = _personStateStore.Person(personId)?.PersonalOrganizationId;
        // Both an unknown person and an empty personal organization id give null, so no fetch is
        // started for them.
        return organizationId is null || organizationId == Guid.Empty ? null : organizationId;
    }

    public void BumpOrganization(Guid organizationId)
    {
        if (organizationId == Guid.Empty) return;
        // Fire-and-forget with no cancellation, so callers such as property getters never block;
        // the result lands through Apply and a state change, and a failure is logged.
        FetchInBackground(() => RefreshCustomTemplates(organizationId, CancellationToken.None),
            "Could not fetch custom templates for {OrganizationId}.", organizationId);
    }

    private async Task RefreshCustomTemplates(Guid customerId, CancellationToken cancellationToken)
    {
        using var mutex = await _semaphore.LockAsync(cancellationToken);

        // Each organization is fetched at most once per sign-in; repeat bumps return here until
        // sign-out clears the set, after which push events keep the list current. It is marked only
        // once the response arrives, so a failed request is tried again by the next bump.
        if (_alreadyFetchedByCustomer.Contains(customerId)) return;
        var response =
            await _apiClient.Request(new FetchCustomTemplatesForCustomerRequestV1(customerId), cancellationToken);
        _alreadyFetchedByCustomer.Add(customerId);
        // ToArray in the Except below enumerates this query before any entry is removed from the
        // dictionary. Held templates of this owner that are missing from the response are removed
        // and raise Changed then Departed; for example, held A and B with a response of B and C
        // removes A.
        var customerTemplateIds = _customTemplates.Values.Where(t => t.OwnerId == customerId).Select(t => t.Id);
        var responseTemplateIds = response.Templates.Select(t => t.Id);
        var deletedTemplateIds = customerTemplateIds.Except(responseTemplateIds).ToArray();
        foreach (var templateId in deletedTemplateIds)
        {
            _customTemplates.TryRemove(templateId, out var removedTemplate);
            if (removedTemplate is not null)
            {
                CustomTemplateChanged?.Invoke(removedTemplate);
                CustomTemplateDeparted?.Invoke(removedTemplate);
            }
        }

        // Marked as loaded before Apply, so handlers of the state change it raises already see the
        // organization as loaded.
        _loadedByCustomer.Add(customerId);
        Apply(response.Templates);
    }

    protected override async Task OnSignedIn(CancellationToken cancellationToken)
    {
        // The stock refresh is awaited first; if it throws, the logged-in person is not bumped
        // here.
        await RefreshStockTemplates(cancellationToken);
        BumpPerson(_loggedInPersonStateStore.LoggedInPersonId);
    }

    protected override async Task OnSignedOut(CancellationToken cancellationToken)
    {
        // The stock cache is cleared along with the in-memory state, so the next person's sign-in
        // does not paint the previous list.
        await ClearCache(_localStorage, CacheKey(CacheName, CacheSchemaVersion));
        _stockTemplates.Clear();
        _customTemplates.Clear();
        _alreadyFetchedByCustomer.Clear();
        _loadedByCustomer.Clear();
    }

    private void OnPersonArrived(PersonReadDto person)
    {
        // Only the logged-in person is bumped, which covers a person record that arrives after
        // sign-in, when BumpPerson could not yet resolve the organization.
        if (person.PersonId != _loggedInPersonStateStore.LoggedInPersonId) return;
        BumpPerson(person.PersonId);
    }
}
