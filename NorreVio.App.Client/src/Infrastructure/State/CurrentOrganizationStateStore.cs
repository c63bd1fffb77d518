/*
 * Remembers which organization the signed-in user last opened and exposes it as
 * CurrentOrganization, falling back to the user's personal organization. New ids arrive through
 * OrganizationIdProvider.ValueChanged, are saved to browser local storage under a versioned cache
 * key, and raise a state-change notification. On sign-in, a non-empty provider id takes precedence
 * over the cached one; on sign-out, the cache and the field are cleared.
 */
using Blazored.LocalStorage;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.App.Client.CascadingValueProviders;

namespace NorreVio.App.Client.Infrastructure.State;

public class CurrentOrganizationStateStore : StateStoreBase
{
  private const string CacheName = "current-organization";
  private const int CacheSchemaVersion = 1;
  private readonly ILocalStorageService _localStorage;
  private readonly LoggedInPersonStateStore _loggedInPersonStateStore;
  private readonly OrganizationIdProvider _organizationIdProvider;
  private readonly OrganizationsStateStore _organizationsStateStore;
  private Guid _lastOpenedOrganizationId;

  public CurrentOrganizationStateStore(
    StateStoreBaseArgs args,
    OrganizationIdProvider organizationIdProvider,
    OrganizationsStateStore organizationsStateStore,
    LoggedInPersonStateStore loggedInPersonStateStore,
    ILocalStorageService localStorage) : base(args)
  {
    _organizationIdProvider = organizationIdProvider;
    _organizationsStateStore = organizationsStateStore;
    _loggedInPersonStateStore = loggedInPersonStateStore;
    _localStorage = localStorage;

    // The handler is detached on dispose so the provider stops calling into this store.
    DoNowThen.UndoOnDispose(
      () => organizationIdProvider.ValueChanged += OnOrganizationIdChanged,
      () => organizationIdProvider.ValueChanged -= OnOrganizationIdChanged);
  }

  public OrganizationReadDto? CurrentOrganization
  {
    get
    {
      IReadOnlyCollection<OrganizationReadDto> organizations = _organizationsStateStore.Organizations;
      // Both ids are looked up in the loaded list, so a remembered id missing from it falls
      // through to the personal organization; the result is null if neither is found.
      return organizations.FirstOrDefault(o => o.Id == _lastOpenedOrganizationId)
        ?? organizations.FirstOrDefault(o => o.Id == _loggedInPersonStateStore.LoggedInPerson?.PersonalOrganizationId);
    }
  }

  private void OnOrganizationIdChanged(Guid organizationId)
  {
    // An empty id leaves the remembered organization in place, and a repeated id skips the save
    // and the notification.
    if (organizationId == Guid.Empty) return;
    if (organizationId == _lastOpenedOrganizationId) return;
    _lastOpenedOrganizationId = organizationId;
    // Saved in the background without awaiting, so its result is not observed.
    Task.Run(() => SaveCache(_localStorage, CacheKey(CacheName, CacheSchemaVersion), organizationId.ToString()));
    RaiseStateHasChanged();
  }

  protected override async Task OnSignedIn(CancellationToken cancellationToken)
  {
    if (_organizationIdProvider.Value != Guid.Empty)
    {
      OnOrganizationIdChanged(_organizationIdProvider.Value);
      return;
    }

    // A missing or unparsable cached value leaves the field as it is; no notification is raised
    // here.
    string? organizationId = await LoadCache<string?>(_localStorage, CacheKey(CacheName, CacheSchemaVersion));
    if (Guid.TryParse(organizationId, out Guid lastOpenedOrganizationId)) _lastOpenedOrganizationId = lastOpenedOrganizationId;
  }

  protected override async Task OnSignedOut(CancellationToken cancellationToken)
  {
    await ClearCache(_localStorage, CacheKey(CacheName, CacheSchemaVersion));
    _lastOpenedOrganizationId = Guid.Empty;
  }
}
