/*
 * Drives the subscription, discounts and cancel pages in bUnit through ClientHarness. Fake API
 * handlers are registered per request type, and server events are published to the client.
 * Client() sets up a signed-in client with payments on, a Free and a Team plan, and usage figures
 * that follow the personal organisation's active plan. It then waits until the organisation and
 * both plans are loaded. Each test renders one page, drives it with On, and checks its markup, the
 * commands sent, the alerts or the navigation.
 */
using Blazored.Modal;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Billing;
using NorreVio.Api.Contracts.Organizations.Payments;
using NorreVio.Api.Contracts.Plans;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations.Subscriptions;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Services.Plans;
using NorreVio.Tests.Client;
using static NorreVio.Tests.Client.ClientHarness;

namespace NorreVio.Tests;

/// <summary>
/// The subscription pages with payments on.
/// </summary>
public class SubscriptionTests
{
    /// <summary>
    /// Static, so every test in the class shares one random id, and the usage handler compares
    /// against it.
    /// </summary>
    private static readonly Guid _teamPlanId = Guid.NewGuid();

    /// <summary>A signed-in client with payments on, looking at the personal organisation on the free plan.</summary>
    private static async Task<ClientHarness> Client()
    {
        var client = new ClientHarness();
        var organization = client.PersonalOrganization;
        // The Team plan's flat rate of 1500 is shown as "AUD 15.00", so amounts are in hundredths.
        client.Api.On<FetchPlansRequestV1>(r => new FetchPlansResponseV1([
            new PlanDto(WellKnownPlans.FreePlanId, "Free", "", new FlatRateBillingSchemeDto(Currency.AUD, 0), true, 1, 0, 1),
            new PlanDto(_teamPlanId, "Team", "", new FlatRateBillingSchemeDto(Currency.AUD, 1500), true, 50, 5, 20)]));
        // The lambda reads ActiveSubscriptions each time it answers. The user limit is 1 on Free
        // and 50 on Team, so "2 / 1" becomes "2 / 50" after the plan changes.
        client.Api.On<GoodStandingRequestV1>(r => new GoodStandingResponseV1(0.5m,
            new PlanUsageDto(2, organization.ActiveSubscriptions[0].PlanId == _teamPlanId ? 50 : 1, 0, 0, 0, 1)));
        client.Api.On<FetchAppliedDiscountsRequestV1>(r => new DiscountsResponse());
        // Payments are switched on before Start().
        client.Services.GetRequiredService<ClientAppSettings>().PaymentsEnabled = true;
        client.Start();
        client.Route<OrganizationIdProvider>(organization.Id);
        var provider = client.Services.GetRequiredService<OrganizationProvider>();
        // Tests start only once the organisation name and both plans have loaded.
        await WaitFor(() => provider.Value.Name == organization.Name && client.Services.GetRequiredService<PlanStateStore>().Plans.Count == 2);
        return client;
    }

    [Fact]
    public async Task With_a_valid_payment_method_a_paid_plan_is_taken_and_the_page_follows_the_plan_changed_event()
    {
        await using var client = await Client();
        var id = client.PersonalOrganization.Id;
        client.Api.On<HasValidPaymentMethodRequestV1>(r => new HasValidPaymentMethodResponseV1(true));
        client.Api.On<ChangePlanCommandV1>(r => new ChangePlanResponseV1());
        // The page is wrapped in CascadingBlazoredModal so that its payment-method and
        // confirmation modals can open in the rendered tree.
        var page = client.Render<CascadingBlazoredModal>(p => p.AddChildContent<Subscription>(s => s.Add(x => x.OrganizationId, id)));
        page.WaitForAssertion(() => Assert.Contains("2 / 1 user(s)", page.Find("form").TextContent));

        // Picking Team shows its price, 1500 rendered as AUD 15.00.
        await On(page, "#plan", e => e.Change(_teamPlanId.ToString()));
        Assert.Contains("AUD 15.00", page.Markup);
        await On(page, "form", e => e.Submit());
        await On(page, "button.btn-primary[type=button]", e => e.Click()); // Use existing payment method
        await On(page, "button.btn-primary[type=button]", e => e.Click()); // Confirm
        // The command goes out after the confirm handler has run, so the test waits for it before
        // checking.
        await WaitFor(() => client.Api.SentOf<ChangePlanCommandV1>().Any());
        Assert.Equal(_teamPlanId, Assert.Single(client.Api.SentOf<ChangePlanCommandV1>()).PlanId);

        // Mimics the server changing the plan, then publishes the event. The page must fetch usage
        // again, show the 50-user limit and offer cancelling.
        client.PersonalOrganization.ActiveSubscriptions = [new SubscriptionDto(_teamPlanId, DateTimeOffset.UtcNow)];
        await client.Publish(new OrganizationPlanChangedEventV1(client.PersonalOrganization));
        page.WaitForAssertion(() => Assert.Contains("2 / 50 user(s)", page.Find("form").TextContent));
        Assert.Contains("Cancel your subscription", page.Markup);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task The_plan_choice_starts_at_the_active_plan_of_an_organisation_arriving_after_the_page_opens_or_free_without_one(bool onTeam)
    {
        await using var client = await Client();
        // The second organisation is created after Client() has loaded, so it arrives after the
        // harness has started.
        var organization = client.NewOrganization(Guid.NewGuid(), "Acme Widgets");
        organization.ActiveSubscriptions = onTeam ? [new SubscriptionDto(_teamPlanId, DateTimeOffset.UtcNow)] : [];
        // Hold returns a delegate that the test calls only after rendering, so the page opens
        // before the organisation's data arrives.
        var release = client.Api.Hold();
        client.Route<OrganizationIdProvider>(organization.Id);

        var page = client.Render<CascadingBlazoredModal>(p => p.AddChildContent<Subscription>(s => s.Add(x => x.OrganizationId, organization.Id)));
        release();

        var active = onTeam ? _teamPlanId : WellKnownPlans.FreePlanId;
        // The select must follow the organisation's active plan, or fall back to Free when the
        // list is empty.
        page.WaitForAssertion(() => Assert.Equal(active.ToString(), page.Find("#plan").GetAttribute("value")));
    }

    [Fact]
    public async Task Without_a_payment_method_the_card_modal_is_refused_and_no_plan_change_is_sent()
    {
        await using var client = await Client();
        var id = client.PersonalOrganization.Id;
        client.Api.On<HasValidPaymentMethodRequestV1>(r => new HasValidPaymentMethodResponseV1(false));
        client.JSInterop.Setup<string>("window.stripeFacade.createPaymentMethod", _ => true); // never answers, as unpaid
        var page = client.Render<CascadingBlazoredModal>(p => p.AddChildContent<Subscription>(s => s.Add(x => x.OrganizationId, id)));
        page.WaitForAssertion(() => Assert.Contains("2 / 1 user(s)", page.Find("form").TextContent));

        await On(page, "#plan", e => e.Change(_teamPlanId.ToString()));
        await On(page, "form", e => e.Submit());
        // The no-op action waits for the card element, meaning the card modal has opened.
        await On(page, "#card-element", _ => { });
        await On(page, "button.btn-outline-secondary", e => e.Click()); // Cancel

        // After Cancel the card modal is gone and no ChangePlan command was sent.
        Assert.DoesNotContain("card-element", page.Markup);
        Assert.Empty(client.Api.SentOf<ChangePlanCommandV1>());
    }

    [Fact]
    public async Task A_wrong_discount_code_shows_the_error_and_an_applied_one_is_listed_after_its_event()
    {
        await using var client = await Client();
        var id = client.PersonalOrganization.Id;
        // WELCOME10 succeeds. Any other code throws a UserErrorApiClientException carrying a 400
        // problem, which the page must report as an alert.
        client.Api.On<ApplyDiscountCommandV1>(r => r.PromotionCode == "WELCOME10" ? new ApplyDiscountResponseV1()
            : throw new UserErrorApiClientException(new ProblemDetails("", "The promotion code is not valid.", 400, "", "", new Dictionary<string, object>()), ""));
        var alerts = client.Services.GetRequiredService<IAlertCollection>();
        var page = client.Render<Discounts>(p => p.Add(d => d.OrganizationId, id));

        await On(page, "#promotionCode", e => e.Change("NOSUCHCODE"));
        await On(page, "form", e => e.Submit());
        // The error is checked in the alert collection rather than in the page markup.
        Assert.Contains(alerts.Alerts, a => a.Severity == Severity.Error && a.Message.Contains("not valid"));

        // Now returns one discount. The page lists it only after
        // OrganizationDiscountsChangedEventV1 is published.
        client.Api.On<FetchAppliedDiscountsRequestV1>(r => new DiscountsResponse { Discounts = ["Welcome: 10% off"] });
        await On(page, "#promotionCode", e => e.Change("WELCOME10"));
        await On(page, "form", e => e.Submit());
        await client.Publish(new OrganizationDiscountsChangedEventV1(id));
        page.WaitForAssertion(() => Assert.Contains("<li>Welcome: 10% off</li>", page.Markup));
    }

    [Fact]
    public async Task Cancel_goes_back_to_the_free_plan_only_once_the_phrase_is_typed()
    {
        await using var client = await Client();
        client.Api.On<ChangePlanCommandV1>(r => new ChangePlanResponseV1());
        var page = client.Render<Cancel>(p => p.Add(c => c.OrganizationId, client.PersonalOrganization.Id));

        // The phrase is case-sensitive: a capital C keeps the button disabled, and the
        // all-lowercase phrase enables it.
        await On(page, "#confirmationText", e => e.Input("Cancel-my-subscription"));
        Assert.True(page.Find("button.btn-danger").HasAttribute("disabled"));
        await On(page, "#confirmationText", e => e.Input("cancel-my-subscription"));
        Assert.False(page.Find("button.btn-danger").HasAttribute("disabled"));
        await On(page, "form", e => e.Submit());

        // Cancelling sends exactly one ChangePlan to the Free plan and navigates back to the
        // organisation's subscription page.
        Assert.Equal(WellKnownPlans.FreePlanId, Assert.Single(client.Api.SentOf<ChangePlanCommandV1>()).PlanId);
        Assert.EndsWith($"/organizations/{client.PersonalOrganization.Id}/subscription",
            client.Services.GetRequiredService<NavigationManager>().Uri);
    }

    /// <summary>The response's constructor is protected; the client only reads it.</summary>
    private sealed class DiscountsResponse : FetchAppliedDiscountsResponseV1;
}
