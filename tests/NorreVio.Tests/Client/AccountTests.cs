/*
 * Runs the Blazor client's account behaviour under bUnit through ClientHarness, which fakes the
 * API and the browser's JavaScript. On registers an answer for a request type, SentOf lists the
 * requests that went out, and Hold delays answers until its returned action is called. The tests
 * cover signing in from cookies with a token refresh, signing out, reloading the stores after the
 * next sign-in, logging a failed profile load, the terms-of-service gate, applying person-changed
 * events, the dashboard redirect, the new-version notice and the enrichment of log events with the
 * signed-in person. Most of them wait on a condition rather than a fixed delay, because the stores
 * load asynchronously.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Authentication;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.Api.Contracts.Person.TermsOfService;
using NorreVio.App.Client.Infrastructure.Authentication;
using NorreVio.App.Client.Infrastructure.Logging;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages;
using NorreVio.App.Client.Pages.Account;
using NorreVio.App.Client.Shared;
using Serilog;
using Serilog.Events;
using Serilog.Parsing;
using static NorreVio.Tests.Client.ClientHarness;

namespace NorreVio.Tests.Client;

public class AccountTests
{
    /// <summary>
    /// Builds a JWT with no signing credentials that carries the person id as Sid and a fixed
    /// email, and is valid from three hours ago until the given expiry; a past expiry gives a token
    /// that has already expired.
    /// </summary>
    private static string Token(Guid personId, DateTime expires) => new JwtSecurityTokenHandler().WriteToken(
        new JwtSecurityToken(claims: [new Claim(ClaimTypes.Sid, personId.ToString()), new Claim(ClaimTypes.Email, "susan@example.com")],
            notBefore: DateTime.UtcNow.AddHours(-3), expires: expires));

    [Fact]
    public async Task Signed_in_from_the_cookies_and_an_expired_auth_token_is_renewed_through_the_refresh_token()
    {
        // Not signed in by the harness, so the provider has to derive its state from the cookies
        // alone.
        await using var client = new ClientHarness(signedIn: false);
        var personId = client.Person.PersonId;
        var renewed = Token(personId, DateTime.UtcNow.AddHours(1));
        // The auth token expired an hour ago but the refresh token is valid for a day, so signing
        // in from the cookies can only succeed through a refresh.
        client.JSInterop.Setup<string>("BrowserCookies.getAll").SetResult(
            $"norrevio_auth_token={Token(personId, DateTime.UtcNow.AddHours(-1))}; norrevio_refresh_token={Token(personId, DateTime.UtcNow.AddDays(1))}");
        client.Api.On<RefreshTokensRequestV1>(r => new RefreshTokensResponseV1(renewed, "next-refresh-token"));

        var state = await client.Services.GetRequiredService<NorreVioAuthenticationStateProvider>().GetAuthenticationStateAsync();

        Assert.True(state.User.Identity!.IsAuthenticated);
        Assert.Equal(personId.ToString(), state.User.FindFirst(ClaimTypes.Sid)!.Value);
        // Exactly one refresh must be sent, and the renewed token must be written back as the
        // value, the second argument, of a BrowserCookies.set call.
        Assert.Single(client.Api.SentOf<RefreshTokensRequestV1>());
        Assert.Contains(client.JSInterop.Invocations["BrowserCookies.set"], i => Equals(i.Arguments[1], renewed));
    }

    [Fact]
    public async Task Signing_out_clears_the_cookies_and_leaves_nobody_signed_in()
    {
        // Signed in through the API rather than from a cookie: adopting a cookie's token starts one
        // more re-authentication that the browser finishes before anyone can sign out, but that here
        // could run on another thread while the test signs out.
        await using var client = new ClientHarness(signedIn: false);
        // With no cookies the provider starts signed out, which the next assertion confirms before
        // the sign-in.
        client.JSInterop.Setup<string>("BrowserCookies.getAll").SetResult(string.Empty);
        client.Api.On<SignInRequestV1>(r => new RefreshTokensResponseV1(Token(client.Person.PersonId, DateTime.UtcNow.AddHours(1)), "refresh-token"));
        var provider = client.Services.GetRequiredService<NorreVioAuthenticationStateProvider>();
        Assert.False((await provider.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);
        // signedOut completes only after signedIn has, so the unauthenticated notifications that
        // come before the sign-in are ignored.
        var (signedIn, signedOut) = (new TaskCompletionSource(), new TaskCompletionSource());
        provider.AuthenticationStateChanged += async t =>
        {
            if ((await t).User.Identity!.IsAuthenticated) signedIn.TrySetResult();
            else if (signedIn.Task.IsCompleted) signedOut.TrySetResult();
        };
        await client.Renderer.Dispatcher.InvokeAsync(() => provider.SignIn("susan@example.com", "secret", CancellationToken.None));
        await signedIn.Task.WaitAsync(TimeSpan.FromSeconds(5));

        await provider.SignOut();
        await signedOut.Task.WaitAsync(TimeSpan.FromSeconds(5));

        Assert.NotEmpty(client.JSInterop.Invocations["BrowserCookies.clearAll"]);
        // Exactly these two cookies are removed, the refresh token first.
        Assert.Equal(["norrevio_refresh_token", "norrevio_auth_token"],
            client.JSInterop.Invocations["BrowserCookies.remove"].Select(i => i.Arguments[0]));
        Assert.False((await provider.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);
    }

    [Fact]
    public async Task Signing_out_drops_the_organisations_members_so_the_next_sign_in_loads_them_again()
    {
        await using var client = new ClientHarness();
        client.Start();
        var store = client.Services.GetRequiredService<OrganizationsStateStore>();
        var (organizationId, personId) = (client.PersonalOrganization.Id, client.Person.PersonId);
        // The first load must have finished before the harness data changes below; otherwise that
        // load could already pick up the new role.
        await WaitFor(() => store.MembershipsFor(organizationId).Any());
        // Finds bUnit's own authentication provider, registered as an instance, so the test can
        // raise the sign-out and sign-in notifications directly.
        var authentication = client.Services.Select(d => d.ImplementationInstance).OfType<BunitAuthenticationStateProvider>().Single();
        // The next sign-in finds another role, as another person signing in on this browser would.
        client.Memberships[0] = new OrganizationMembershipDto(Guid.NewGuid(), organizationId, personId, OrganizationMembershipRole.Member);

        authentication.TriggerUnauthenticationStateChanged();
        authentication.TriggerAuthenticationStateChanged("susan@example.com",
            claims: [new Claim(ClaimTypes.Sid, personId.ToString()), new Claim(ClaimTypes.Email, "susan@example.com")]);

        // Passes only if the memberships were fetched again after the sign-in, because the role
        // loaded before the sign-out was not Member.
        await WaitFor(() => store.MembershipsFor(organizationId).SingleOrDefault()?.Role == OrganizationMembershipRole.Member);
    }

    [Fact]
    public async Task A_profile_load_that_fails_while_signing_in_is_logged()
    {
        // Swaps the global Serilog logger for one that writes to Collect; the finally block puts
        // the previous logger back for the tests that follow.
        var (logged, previous) = (new Collect(), Log.Logger);
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(logged).CreateLogger();
        try
        {
            await using var client = new ClientHarness();
            // Every profile fetch fails, and the test waits for an Error event that carries this
            // exception.
            client.Api.On<FetchPersonRequestV1>(r => throw new HttpRequestException("The network is down."));
            client.Start();

            await WaitFor(() => logged.Any(e => e.Level == LogEventLevel.Error && e.Exception is HttpRequestException));
        }
        finally
        {
            Log.Logger = previous;
        }
    }

    [Fact]
    public async Task A_person_who_has_not_accepted_the_terms_is_sent_to_accept_them_and_returned_to_the_page_asked_for()
    {
        await using var client = new ClientHarness();
        // A null AcceptedTermsAt means the terms are not yet accepted; the accept handler sets it,
        // so profile reads after the acceptance see it.
        client.Person.AcceptedTermsAt = null;
        client.Api.On<AcceptTermsOfServiceCommandV1>(c =>
        {
            client.Person.AcceptedTermsAt = NodaTime.SystemClock.Instance.GetCurrentInstant();
            return new AcceptTermsOfServiceResponseV1();
        });
        var navigation = client.Services.GetRequiredService<NavigationManager>();
        var signatures = $"person/{client.Person.PersonId}/signatures";
        // Navigating before Start makes the signatures page the address asked for, which the gate
        // must put into RedirectUrl.
        navigation.NavigateTo(signatures);
        client.Start();

        client.Render<TermsOfServiceGate>();
        await WaitFor(() => navigation.Uri.Contains("account/accept-terms?RedirectUrl="));
        var page = client.Render<AcceptTermsOfService>();
        // bUnit's Find returns the first matching element, so the page's first button is taken to
        // be the accept button.
        page.Find("button").Click();

        page.WaitForAssertion(() => Assert.EndsWith(signatures, navigation.Uri));
        Assert.Single(client.Api.SentOf<AcceptTermsOfServiceCommandV1>());
    }

    [Fact]
    public async Task The_terms_gate_still_redirects_when_the_profile_arrived_before_the_signed_in_persons_id()
    {
        await using var client = new ClientHarness();
        client.Person.AcceptedTermsAt = null;
        var navigation = client.Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo($"person/{client.Person.PersonId}/signatures");
        var release = client.Api.Hold(); // as in Start: a store loads once it is built
        // The store is built on the renderer's dispatcher while answers are held, and its profile
        // load then completes once they are released.
        var people = await client.Renderer.Dispatcher.InvokeAsync(() => client.Services.GetRequiredService<PersonStateStore>());
        release();
        await WaitFor(() => people.Person(client.Person.PersonId) != null);

        release = client.Api.Hold(); // the logged-in person's store learns the id only once released
        // The gate is rendered while the logged-in person's id is still held, so the profile is
        // already loaded when the id arrives; the gate must still redirect after that.
        client.Render<TermsOfServiceGate>();
        release();

        await WaitFor(() => navigation.Uri.Contains("account/accept-terms?RedirectUrl="));
    }

    [Fact]
    public async Task A_person_changed_event_updates_the_signed_in_person_without_a_reload()
    {
        await using var client = new ClientHarness();
        var applied = 0;
        // Counts PersonChanged notifications with Interlocked, because they may be raised on a
        // thread other than the test's.
        client.Services.GetRequiredService<PersonStateStore>().PersonChanged += _ => Interlocked.Increment(ref applied);
        client.Start();
        var store = client.Services.GetRequiredService<LoggedInPersonStateStore>();
        // Every read that carries the person has been applied, so none lands after the event.
        await WaitFor(() => store.LoggedInPerson != null && applied == client.Api.SentOf<FetchPersonRequestV1>().Count
            + client.Api.SentOf<FetchPeopleRequestV1>().Count(r => r.PersonIds.Contains(client.Person.PersonId)));
        var changed = new PersonReadDto(client.Person.PersonId, "Sue", "Chandler", client.Person.EmailAddresses,
            client.Person.PersonalOrganizationId);
        // The API now holds the change too, as it does when it sends the event.
        client.Api.On<FetchPersonRequestV1>(r => new FetchPersonResponseV1(changed))
            .On<FetchPeopleRequestV1>(r => new FetchPeopleResponseV1([changed]));

        // The assertion follows without any waiting, so the signed-in person must already show the
        // new name once the event has been published.
        await client.Publish(new PersonChangedEventV1(changed));

        Assert.Equal("Sue", store.LoggedInPerson!.GivenName);
    }

    [Fact]
    public async Task The_dashboard_of_a_person_without_signatures_goes_to_their_signature_list()
    {
        await using var client = new ClientHarness();
        client.Start();
        var navigation = client.Services.GetRequiredService<NavigationManager>();
        var signatures = client.Services.GetRequiredService<SignatureStateStore>();
        var loggedIn = client.Services.GetRequiredService<LoggedInPersonStateStore>();
        // Waits until the person's signatures have loaded, so the dashboard decides on an empty
        // list rather than on one that is still loading.
        await WaitFor(() => loggedIn.LoggedInPersonId != Guid.Empty && signatures.HasLoadedSignaturesFor(loggedIn.LoggedInPersonId));

        var dashboard = client.Render<Dashboard>();

        dashboard.WaitForAssertion(() => Assert.EndsWith($"person/{client.Person.PersonId}/signatures", navigation.Uri),
            TimeSpan.FromSeconds(5));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task The_new_version_notice_shows_only_while_the_server_reports_another_version(bool serverIsNewer)
    {
        await using var client = new ClientHarness();
        var clientVersion = typeof(NewVersionNotification).Assembly.GetName().Version!;
        client.Api.On<AppVersionRequestV1>(r => new AppVersionResponseV1(
            serverIsNewer ? new Version(clientVersion.Major + 1, 0) : clientVersion));

        var notice = client.Render<NewVersionNotification>();

        await WaitFor(() => client.Api.SentOf<AppVersionRequestV1>().Any());
        // The notice's text must contain "new version" exactly in the row where the versions
        // differ.
        notice.WaitForAssertion(() => Assert.Equal(serverIsNewer, notice.Markup.Contains("new version")));
    }

    [Fact]
    public void Log_events_carry_the_signed_in_person()
    {
        var personId = Guid.NewGuid();
        // Sets the identity the enricher reads; it is cleared at the end, so later log events do
        // not carry this person.
        SignedInUserEnricher.SetCurrentIdentity(new ClaimsIdentity(
            [new Claim(ClaimTypes.Sid, personId.ToString()), new Claim(ClaimTypes.Email, "susan@example.com")], "Bearer"));
        // A hand-built event with no properties; the Capture sink asserts that this same instance
        // reaches it, so the test can read the property that enrichment added to it.
        var logEvent = new LogEvent(DateTimeOffset.Now, LogEventLevel.Information, null,
            new MessageTemplateParser().Parse("Application online"), []);

        new Serilog.LoggerConfiguration().Enrich.With<SignedInUserEnricher>().WriteTo.Sink(new Capture(logEvent)).CreateLogger()
            .Write(logEvent);

        // The person travels as a structured SignedInUser property whose PersonId field holds the
        // Sid claim's value.
        var user = Assert.IsType<StructureValue>(logEvent.Properties["SignedInUser"]);
        Assert.Contains(user.Properties, p => p.Name == "PersonId" && p.Value.ToString() == personId.ToString());
        SignedInUserEnricher.SetCurrentIdentity(null);
    }

    private sealed class Capture(LogEvent expected) : Serilog.Core.ILogEventSink
    {
        public void Emit(LogEvent logEvent) => Assert.Same(expected, logEvent);
    }

    private sealed class Collect : Serilog.Core.ILogEventSink
    {
        private readonly List<LogEvent> _events = [];
        /// <summary>
        /// Locks the list because the client can log from other threads while the test reads it
        /// through Any.
        /// </summary>
        public void Emit(LogEvent logEvent) { lock (_events) _events.Add(logEvent); }
        public bool Any(Func<LogEvent, bool> match) { lock (_events) return _events.Any(match); }
    }
}
