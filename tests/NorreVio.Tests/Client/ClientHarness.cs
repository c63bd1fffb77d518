using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Blazored.LocalStorage;
using Blazored.Modal;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using NodaTime;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Members;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Invitations;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Plans;
using NorreVio.Api.Contracts.Templates;
using NorreVio.App.Client;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Infrastructure.Authentication;
using NorreVio.App.Client.Infrastructure.Cookies;
using NorreVio.App.Client.Infrastructure.Logging;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.ServiceProviderModules;
using NorreVio.App.Client.Services;
using NorreVio.App.Client.Services.CsvConversion;
using NorreVio.Common.Configuration;
using NorreVio.Common.SignatureHtmlGeneration;
using Serilog;

// The client's stores load on background tasks; run one test at a time so none starves another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorreVio.Tests.Client;

/// <summary>
/// The client's container as Program.Main builds it, with the API answered by <see cref="Api"/>
/// and a signed-in person who has accepted the terms and holds a personal organisation. Dispose it
/// with <c>await using</c>: the state stores are only asynchronously disposable.
/// </summary>
public sealed class ClientHarness : BunitContext
{
    public FakeApiClient Api { get; } = new();
    public PersonReadDto Person { get; }
    public OrganizationReadDto PersonalOrganization { get; }
    public List<OrganizationReadDto> Organizations { get; } = [];
    public List<OrganizationMembershipDto> Memberships { get; } = [];
    public List<SignatureReadDto> Signatures { get; } = [];
    public List<StockTemplateDto> StockTemplates { get; } = [];
    public List<CustomTemplateDto> CustomTemplates { get; } = [];

    public ClientHarness(bool signedIn = true)
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        var personId = Guid.NewGuid();
        Person = new PersonReadDto(personId, "Susan", "Chandler",
            [new EmailAddressDto(Guid.NewGuid(), "susan@example.com", personId, true)], Guid.NewGuid())
        {
            AcceptedTermsAt = SystemClock.Instance.GetCurrentInstant()
        };
        PersonalOrganization = NewOrganization(Person.PersonalOrganizationId, "Susan Chandler");
        PersonalOrganization.IsPersonal = true;
        Memberships.Add(new OrganizationMembershipDto(Guid.NewGuid(), PersonalOrganization.Id, personId,
            OrganizationMembershipRole.Administrator));
        AnswerSignInReads();

        var settings = new ClientAppSettings(new ApiEndpointConfiguration { Endpoint = new Uri("http://127.0.0.1/") },
            new AppEndpointConfiguration { Endpoint = new Uri("http://127.0.0.1/") }, "127.0.0.1",
            new GoogleConfiguration(), "pk_none");
        Services.RegisterAssemblyModules(typeof(Program).Assembly);
        Services.AddSingleton<ILogger>(Log.Logger);
        Services.AddSingleton(settings);
        Services.AddSingleton(settings.ApiEndpoint);
        Services.AddSingleton(settings.AppEndpoint);
        Services.AddSingleton(settings.GoogleSettings);
        Services.AddSingleton<JwtSecurityTokenHandler>();
        Services.AddSingleton<AuthTokenProvider>();
        Services.AddBlazoredModal();
        Services.AddSingleton<ILocalStorageService, NoLocalStorage>();
        Services.AddSingleton<SignedInUserEnricher>();
        Services.AddSingleton<ISignatureHtmlGenerator, SignatureHtmlGenerator>();
        Services.AddSingleton<PageTitle>();
        Services.AddSingleton<BrowserCookies>();
        Services.AddSingleton<NorreVioAuthenticationStateProvider>();
        Services.AddSingleton<SignatureSpreadsheetCsvSerializer>();
        Services.AddSingleton<IClock>(SystemClock.Instance);
        Services.AddSingleton<SignalRMessagePump>();
        Services.AddSingleton<IApiClient>(Api);
        Services.AddSingleton(new Lazy<IApiClient>(() => Api));

        var authorization = AddAuthorization();
        Services.AddSingleton<AuthenticationStateProvider>(new HeldAuthentication(
            (AuthenticationStateProvider)Services.Last(d => d.ServiceType == typeof(AuthenticationStateProvider)).ImplementationInstance!, Api));
        if (signedIn)
        {
            authorization.SetAuthorized("susan@example.com");
            authorization.SetClaims(new Claim(ClaimTypes.Sid, personId.ToString()),
                new Claim(ClaimTypes.Email, "susan@example.com"));
        }
        Api.Browser = Renderer.Dispatcher.InvokeAsync(() => SynchronizationContext.Current!).Result;
    }

    public OrganizationReadDto NewOrganization(Guid id, string name)
    {
        var organization = (OrganizationReadDto)Activator.CreateInstance(typeof(OrganizationReadDto), true)!;
        organization.Id = id;
        organization.Name = name;
        organization.BillingContactId = Person.PersonId;
        organization.EmailAddress = "susan@example.com";
        organization.DefaultTemplateId = Guid.NewGuid();
        organization.AcceptedTermsAt = SystemClock.Instance.GetCurrentInstant();
        organization.ActiveSubscriptions = [new SubscriptionDto(WellKnownPlans.FreePlanId, DateTimeOffset.UtcNow)];
        Organizations.Add(organization);
        return organization;
    }

    /// <summary>
    /// Resolves every state store, as Program.Main does before the first render, and every value
    /// provider, as the first render does, on the browser's thread. The browser runs no store's
    /// loading until every store is built and listening; the API waits until then here.
    /// </summary>
    public void Start()
    {
        var release = Api.Hold();
        Renderer.Dispatcher.InvokeAsync(() =>
        {
            Services.ActivateRequiredServices();
            foreach (var type in ValueProvidersModule.ValueProviderTypes) Services.GetRequiredService(type);
        }).Wait();
        release();
    }

    /// <summary>Sets a route's id as its route tracker does, on the browser's thread.</summary>
    public void Route<TProvider>(Guid id) where TProvider : ValueProvider<Guid> =>
        Renderer.Dispatcher.InvokeAsync(() => Services.GetRequiredService<TProvider>().Value = id).Wait();

    /// <summary>
    /// Waits up to five seconds for what the stores' background loading makes true.
    /// </summary>
    public static async Task WaitFor(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(50);
        Assert.True(condition());
    }

    /// <summary>Acts on an element once it shows, on the renderer's own thread so no render comes between.</summary>
    public static async Task On<T>(IRenderedComponent<T> page, string selector, Action<AngleSharp.Dom.IElement> act)
        where T : Microsoft.AspNetCore.Components.IComponent
    {
        page.WaitForElement(selector);
        await page.InvokeAsync(() => act(page.Find(selector)));
    }

    /// <summary>
    /// Hands an event to every state store that observes its type on the browser's thread, as
    /// SignalRMessagePump does.
    /// </summary>
    public Task Publish<TEvent>(TEvent e) where TEvent : IEvent => Renderer.Dispatcher.InvokeAsync(async () =>
    {
        foreach (var type in StateStoresModule.StateStoreTypes)
            if (Services.GetRequiredService(type) is IObserveEvent<TEvent> observer)
                await observer.Apply(e, CancellationToken.None);
    });

    private void AnswerSignInReads()
    {
        Api.On<FetchPersonRequestV1>(r => new FetchPersonResponseV1(Person));
        Api.On<FetchPeopleRequestV1>(r => new FetchPeopleResponseV1(r.PersonIds.Contains(Person.PersonId) ? [Person] : []));
        Api.On<FetchOrganizationsRequestV1>(r => new FetchOrganizationsResponseV1(Organizations.ToArray()));
        Api.On<FetchOrganizationRequestV1>(r => new FetchOrganizationResponseV1(Organizations.Single(o => o.Id == r.OrganizationId)));
        Api.On<FetchOrganizationMembershipsRequestV1>(r =>
            new FetchOrganizationMembershipsResponseV1(Memberships.Where(m => m.OrganizationId == r.OrganizationId).ToArray()));
        Api.On<MembershipsRequestV1>(r => new MembershipsResponseV1(Memberships.ToArray()));
        Api.On<PendingInvitationsRequestV1>(r => new PendingInvitationsResponseV1([]));
        Api.On<FetchSignaturesRequestV1>(r => new FetchSignaturesResponseV1(Signatures.ToArray()));
        Api.On<FetchStockTemplatesRequestV1>(r =>
            new FetchStockTemplatesResponseV1(StockTemplates.ToArray(), TemplateAvailabilitySettings.Off()));
        Api.On<FetchCustomTemplatesForCustomerRequestV1>(r =>
            new FetchCustomTemplatesForCustomerResponseV1(CustomTemplates.Where(t => t.OwnerId == r.OrganizationId).ToArray()));
    }

    /// <summary>
    /// bunit's signed-in state, answered once the API opens. A state store's base constructor starts
    /// its loading on the thread pool, where it could run before the store's own constructor has set
    /// its fields; in the browser it runs on the one thread once every store is built.
    /// </summary>
    private sealed class HeldAuthentication : AuthenticationStateProvider
    {
        private readonly AuthenticationStateProvider _signedIn;
        private readonly FakeApiClient _api;

        public HeldAuthentication(AuthenticationStateProvider signedIn, FakeApiClient api)
        {
            _signedIn = signedIn;
            _api = api;
            signedIn.AuthenticationStateChanged += NotifyAuthenticationStateChanged;
        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            await _api.Opened;
            return await _signedIn.GetAuthenticationStateAsync();
        }
    }

    private sealed class NoLocalStorage : ILocalStorageService
    {
        public event EventHandler<ChangingEventArgs>? Changing { add { } remove { } }
        public event EventHandler<ChangedEventArgs>? Changed { add { } remove { } }
        public ValueTask ClearAsync(CancellationToken cancellationToken = default) => default;
        public ValueTask<bool> ContainKeyAsync(string key, CancellationToken cancellationToken = default) => new(false);
        public ValueTask<string?> GetItemAsStringAsync(string key, CancellationToken cancellationToken = default) => new((string?)null);
        public ValueTask<T?> GetItemAsync<T>(string key, CancellationToken cancellationToken = default) => new(default(T));
        public ValueTask<string?> KeyAsync(int index, CancellationToken cancellationToken = default) => new((string?)null);
        public ValueTask<IEnumerable<string>> KeysAsync(CancellationToken cancellationToken = default) => new([]);
        public ValueTask<int> LengthAsync(CancellationToken cancellationToken = default) => new(0);
        public ValueTask RemoveItemAsync(string key, CancellationToken cancellationToken = default) => default;
        public ValueTask RemoveItemsAsync(IEnumerable<string> keys, CancellationToken cancellationToken = default) => default;
        public ValueTask SetItemAsStringAsync(string key, string data, CancellationToken cancellationToken = default) => default;
        public ValueTask SetItemAsync<T>(string key, T data, CancellationToken cancellationToken = default) => default;
    }
}

/// <summary>
/// Answers each contract type with the function given for it and records what was sent; a
/// contract with no answer fails as the API's 404 does.
/// </summary>
public sealed class FakeApiClient : IApiClient
{
    private readonly Dictionary<Type, Func<object, IResponse>> _answers = new();

    public List<object> Sent { get; } = [];

    public FakeApiClient On<TRequest>(Func<TRequest, IResponse> answer)
    {
        _answers[typeof(TRequest)] = r => answer((TRequest)r);
        return this;
    }

    public IReadOnlyCollection<T> SentOf<T>()
    {
        lock (Sent) return Sent.OfType<T>().ToArray();
    }

    public Task<TResponse> Do<TCommand, TResponse>(ICommand<TCommand, TResponse> command, CancellationToken cancellationToken = default)
        where TCommand : ICommand<TCommand, TResponse> where TResponse : IResponse => Answer<TResponse>(command);

    public Task<TResponse> Request<TRequest, TResponse>(IRequest<TRequest, TResponse> request, CancellationToken cancellationToken = default)
        where TRequest : IRequest<TRequest, TResponse> where TResponse : IResponse => Answer<TResponse>(request);

    public event Func<HttpRequestMessage, CancellationToken, Task>? OnBeforeHttpRequest { add { } remove { } }
    public event Func<HttpResponseMessage, CancellationToken, Task>? OnAfterHttpResponse { add { } remove { } }

    private Task _open = Task.CompletedTask;

    /// <summary>Completes once the API answers: at once, or when what <see cref="Hold"/> gave is called.</summary>
    public Task Opened => _open;

    public Action Hold()
    {
        var gate = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        _open = gate.Task;
        return () => gate.SetResult();
    }

    /// <summary>
    /// The renderer's synchronization context: the browser's one thread. A store that asks from a
    /// thread with no context (the thread pool's) gets its answer later on it, as the browser's HTTP
    /// answers come, and continues there,
    /// so answers, store events and the renders they cause come one at a time and in order.
    /// </summary>
    public SynchronizationContext? Browser { get; set; }

    private Task<TResponse> Answer<TResponse>(object request)
    {
        var fromPool = SynchronizationContext.Current == null && Browser != null;
        if (fromPool) SynchronizationContext.SetSynchronizationContext(Browser);
        return Answered<TResponse>(request, fromPool);
    }

    private async Task<TResponse> Answered<TResponse>(object request, bool later)
    {
        await _open;
        lock (Sent) Sent.Add(request);
        if (later) await Task.Yield();
        if (!_answers.TryGetValue(request.GetType(), out var answer))
            throw new UserErrorApiClientException(new ProblemDetails("Not found", "Not found", 404,
                $"No answer for {request.GetType().Name}", string.Empty, new Dictionary<string, object>()), string.Empty);
        return (TResponse)answer(request);
    }
}
