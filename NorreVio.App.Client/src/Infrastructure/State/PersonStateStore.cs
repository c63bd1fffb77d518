/*
 * Keeps an in-memory map of people keyed by person id, filled from API fetches and pushed events,
 * and reports updates through PersonArrived, PersonChanged and the base StateHasChanged. On
 * sign-in, the signed-in person's profile is applied from local storage first, then fetched fresh
 * and written back. A change event for that person also rewrites the cached copy, and sign-out
 * removes the cache entry and empties the map. SignatureStateStore listens to PersonArrived to
 * load each new person's signatures.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.EmailAddresses;
using NorreVio.Api.Contracts.Person;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.Common.ExtensionMethods;
using System.Collections.Concurrent;

namespace NorreVio.App.Client.Infrastructure.State
{
    public class PersonStateStore :
        StateStoreBase,
        IObserveEvent<PersonVerifiedEmailAddressEventV1>,
        IObserveEvent<PersonChangedEventV1>,
        IObserveEvent<PersonDeletedEventV1>
    {
        private readonly IApiClient _apiClient;

        /// <summary>
        /// Raised once for each person whose id was not yet in the map; Apply raises PersonChanged
        /// for that same person straight after.
        /// </summary>
        public PersonDelegate? PersonArrived;
        public PersonDelegate? PersonChanged;

        private const string CacheName = "person";
        private const int CacheSchemaVersion = 1;

        private readonly ILocalStorageService _localStorage;

        private readonly ConcurrentDictionary<Guid, PersonReadDto> _people = new();

        public PersonStateStore(IApiClient apiClient, StateStoreBaseArgs args, ILocalStorageService localStorage) : base(args)
        {
            _apiClient = apiClient;
            _localStorage = localStorage;
        }

        public IReadOnlyCollection<PersonReadDto> People
        {
            get => _people.Values.ToArray();
        }

        public async Task Apply(PersonChangedEventV1 e, CancellationToken cancellationToken)
        {
            Apply(e.Person);

            // The signed-in person's cached profile follows the change, so that a reload does not
            // start from a copy older than what the gates have already seen.
            if (e.PersonId == SignedInPersonId)
                await SaveCache(_localStorage, CacheKey(CacheName, CacheSchemaVersion), e.Person);
        }

        public async Task Apply(PersonDeletedEventV1 e, CancellationToken cancellationToken)
        {
            await Task.CompletedTask;

            // Only an id that was present raises StateHasChanged; an unknown or repeated delete
            // does nothing.
            if (_people.TryRemove(e.PersonId, out var person))
            {
                RaiseStateHasChanged();
            }
        }

        public async Task Apply(PersonVerifiedEmailAddressEventV1 e, CancellationToken cancellationToken)
        {
            // The person is fetched again by id and merged through Apply.
            var response = await _apiClient.Request(new FetchPeopleRequestV1(e.PersonId), cancellationToken);

            Apply(response.People);
        }

        public PersonReadDto? Person(Guid personId) => _people.TryGetValue(personId, out var value) ? value : null;

        protected override async Task OnSignedIn(CancellationToken cancellationToken)
        {
            var cacheKey = CacheKey(CacheName, CacheSchemaVersion);

            // The cached copy is applied before the network call, so listeners get the last known
            // profile without waiting; a miss or unreadable entry comes back null and is skipped.
            var cached = await LoadCache<PersonReadDto>(_localStorage, cacheKey);
            if (cached != null)
            {
                Apply(cached);
            }

            var freshResponse = await _apiClient.Request(new FetchPersonRequestV1(), cancellationToken);
            Apply(freshResponse.Person);

            // The fresh profile overwrites the cache, so the next sign-in starts from it.
            await SaveCache(_localStorage, cacheKey, freshResponse.Person);
        }

        private void Apply(params PersonReadDto[] people)
        {
            if (people.None())
            {
                return;
            }

            // New ids are picked and materialized before any write, so this pass sees only ids
            // missing at the start; with an empty map and people A and B, both get PersonArrived
            // here and PersonChanged in the pass below.
            people
                .Where(p => !_people.ContainsKey(p.PersonId))
                .ToArray()
                .Do(p => _people[p.PersonId] = p)
                .Do(p => PersonArrived?.Invoke(p))
                .Done();

            people
                .Do(p => _people[p.PersonId] = p)
                .Do(p => PersonChanged?.Invoke(p))
                .Done();

            RaiseStateHasChanged();
        }

        public async Task Refresh(Guid personId, CancellationToken cancellationToken)
        {
            var response = await _apiClient.Request(new FetchPeopleRequestV1(personId), cancellationToken);

            Apply(response.People);
        }

        public void BumpPeople(params Guid[] personIds)
        {
            // Runs on the thread pool without waiting and with no cancellation; ids already in the
            // map are dropped first, so bumping [A, B, B] with A known asks only for B.
            _ = Task.Run(async () =>
            {
                var response =
                    await _apiClient.Request(
                        new FetchPeopleRequestV1(
                            personIds
                                .Except(_people.Keys)
                                .Distinct()
                                .ToArray()),
                        CancellationToken.None);

                Apply(response.People);
            });
        }

        protected override async Task OnSignedOut(CancellationToken cancellationToken)
        {
            // The key is built from SignedInPersonId, which the base class leaves set on sign-out,
            // so this removes the departing person's entry.
            await ClearCache(_localStorage, CacheKey(CacheName, CacheSchemaVersion));

            _people.Clear();
        }
    }
}
