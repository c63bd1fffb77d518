/*
 * Drives the template pages through bUnit: the list of own and stock templates, and creating,
 * editing, cloning and deleting own templates. It also covers the store's retry after a failed
 * load. Start and Settled come from SignatureTests, Stock comes from SignatureHarness, and Custom
 * from TemplateHarness, which gives each own template to the person's personal organisation.
 * Loaded starts the client and waits until both kinds of template are in TemplatesStateStore.
 * Pages take the person's id as CustomerId, and Outside is an off-site RedirectUrl that editing
 * and deleting must ignore, landing on the dashboard instead.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Templates;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Templates;
using static NorreVio.Tests.Client.SignatureTests;
using static NorreVio.Tests.Client.ClientHarness;

namespace NorreVio.Tests.Client;

public class TemplateTests
{
    [Fact]
    public async Task The_list_shows_own_and_stock_templates_and_offers_editing_only_of_own_ones()
    {
        await using var client = new ClientHarness();
        var classic = client.Stock("Classic");
        var mine = client.Custom("Mine");
        await Loaded(client);

        var page = client.Render<List>(p => p.Add(x => x.PersonId, client.Person.PersonId));

        // "Classic stock" is the stock template's description, set by Stock.
        page.WaitForAssertion(() => Assert.Contains("Classic stock", page.Markup));
        // A stock template's preview renders with the person's names filled in.
        Assert.Contains(page.FindAll("iframe"), f => f.GetAttribute("srcdoc")!.Contains("<b>Susan Chandler</b>"));
        Assert.Contains("Mine custom", page.Markup);
        // Stock templates offer a clone link.
        Assert.Contains(page.FindAll("a"), a => a.GetAttribute("href")!.Contains($"{classic.Id}/clone"));
        // Query strings are cut off before comparing. Only the own template has an edit link, so a
        // second one would fail the sequence match.
        Assert.Equal([$"customers/{client.Person.PersonId}/templates/{mine.Id}/edit"],
            page.FindAll("a").Select(a => a.GetAttribute("href")!.Split('?')[0]).Where(h => h.EndsWith("/edit")));
    }

    [Fact]
    public async Task Creating_previews_the_html_as_typed_and_sends_it_for_the_customer_once_named()
    {
        await using var client = new ClientHarness();
        client.Stock("Classic");
        client.Api.On<CreateCustomTemplateCommandV1>(c => new CreateCustomTemplateResponseV1(Guid.NewGuid()));
        await Loaded(client);
        var page = client.Render<Create>(p => p.Add(x => x.CustomerId, client.Person.PersonId));

        // Input, not Change, so the preview must follow typing rather than a committed value.
        page.WaitForAssertion(() => page.Find("#html").Input("<i>{{ FamilyName }}</i>"));
        page.WaitForAssertion(() => Assert.Contains("<i>", page.Find("iframe").GetAttribute("srcdoc")));
        // Submitting without a name shows the required-field message instead of sending.
        page.WaitForAssertion(() => page.Find("form").Submit());
        Assert.Contains("The Name field is required.", page.Markup);
        page.WaitForAssertion(() => page.Find("#name").Change("Mine"));
        page.WaitForAssertion(() => page.Find("#description").Change("Mine, all mine"));
        page.WaitForAssertion(() => page.Find("form").Submit());

        page.WaitForState(() => client.Api.SentOf<CreateCustomTemplateCommandV1>().Any());
        var sent = client.Api.SentOf<CreateCustomTemplateCommandV1>().Single();
        // The organisation id sent is the customer id the page was given.
        Assert.Equal((client.Person.PersonId, "Mine", "<i>{{ FamilyName }}</i>"), (sent.OrganizationId, sent.Name, sent.Html));
        // After creating, the page goes to the person's template list.
        Assert.EndsWith($"person/{client.Person.PersonId}/templates", client.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task The_placeholder_preview_shows_a_custom_variable_as_its_own_token()
    {
        await using var client = new ClientHarness();
        client.Stock("Classic");
        await Loaded(client);
        var page = client.Render<Create>(p => p.Add(x => x.CustomerId, client.Person.PersonId));

        page.WaitForAssertion(() => page.Find("#html").Input("<i>{{ Nickname }}</i>"));
        // A variable outside the prefilled fields stays a token with its spaces dropped: "{{
        // Nickname }}" shows as "{{Nickname}}".
        page.WaitForAssertion(() => Assert.Contains("<i>{{Nickname}}</i>", page.Find("iframe").GetAttribute("srcdoc")));
    }

    [Fact]
    public async Task Editing_loads_the_template_previews_changes_and_saves_them_for_its_owner()
    {
        await using var client = new ClientHarness();
        client.Stock("Classic");
        var mine = client.Custom("Mine");
        client.Api.On<UpdateCustomTemplateCommandV1>(c => new UpdateCustomTemplateResponseV1());
        await Loaded(client);
        var navigation = client.Services.GetRequiredService<NavigationManager>();
        // The edit URL carries Outside as its RedirectUrl.
        navigation.NavigateTo($"customers/{client.Person.PersonId}/templates/{mine.Id}/edit?RedirectUrl={Uri.EscapeDataString(Outside)}");
        var page = client.Render<Edit>(p => p.Add(x => x.CustomerId, client.Person.PersonId).Add(x => x.TemplateId, mine.Id));

        // The name input is filled from the loaded template.
        page.WaitForAssertion(() => Assert.Equal("Mine", page.Find("#name").GetAttribute("value")));
        page.WaitForAssertion(() => page.Find("#html").Input("<u>{{ GivenName }}</u>"));
        page.WaitForAssertion(() => Assert.Contains("<u>", page.Find("iframe").GetAttribute("srcdoc")));
        page.WaitForAssertion(() => page.Find("form").Submit());

        page.WaitForState(() => client.Api.SentOf<UpdateCustomTemplateCommandV1>().Any());
        var sent = client.Api.SentOf<UpdateCustomTemplateCommandV1>().Single();
        // Saving sends the owner, the person's personal organisation, with the changed html.
        Assert.Equal((client.Person.PersonalOrganizationId, mine.Id, "<u>{{ GivenName }}</u>"),
            (sent.OrganizationId, sent.Template.Id, sent.Template.Html));
        // The off-site RedirectUrl is ignored, and the page lands on the dashboard.
        page.WaitForAssertion(() => Assert.Equal(navigation.BaseUri + "dashboard", navigation.Uri));
    }

    [Fact]
    public async Task Cloning_lands_in_the_editor_of_the_copy_even_when_the_copy_arrives_after_it_opens()
    {
        await using var client = new ClientHarness();
        var classic = client.Stock("Classic");
        // The copy the clone reply names: classic's html, owned by the personal organisation, and
        // not among the harness's custom templates.
        var copy = new CustomTemplateDto(Guid.NewGuid(), "Copy of Classic", "", classic.Html, client.Person.PersonalOrganizationId);
        client.Api.On<CloneTemplateCommandV1>(c => new CloneTemplateResponseV1(copy.Id));
        await Loaded(client);
        var navigation = client.Services.GetRequiredService<NavigationManager>();
        var clone = client.Render<Clone>(p => p.Add(x => x.CustomerId, client.Person.PersonId).Add(x => x.TemplateId, classic.Id));

        clone.WaitForAssertion(() => clone.Find("button").Click());
        // Clicking sends the clone command and navigates to the editor for the id the reply
        // returned.
        clone.WaitForAssertion(() => Assert.EndsWith($"customers/{client.Person.PersonId}/templates/{copy.Id}/edit", navigation.Uri.Split('?')[0]));
        // The editor opens before the copy is in the store; the published event then delivers it.
        var editor = client.Render<Edit>(p => p.Add(x => x.CustomerId, client.Person.PersonId).Add(x => x.TemplateId, copy.Id));
        await client.Publish(new CustomTemplateCreatedEventV1(copy));

        // The name input fills once the copy arrives.
        editor.WaitForAssertion(() => Assert.Equal("Copy of Classic", editor.Find("#name").GetAttribute("value")));
        Assert.Equal(classic.Id, client.Api.SentOf<CloneTemplateCommandV1>().Single().TemplateId);
    }

    [Fact]
    public async Task Deleting_asks_for_the_slug_and_sends_the_chosen_fallback()
    {
        await using var client = new ClientHarness();
        var classic = client.Stock("Classic");
        var mine = client.Custom("Mine");
        client.Custom("Other");
        client.Api.On<DeleteCustomTemplateCommandV1>(c => new DeleteCustomTemplateResponseV1());
        await Loaded(client);
        var navigation = client.Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo($"customers/{client.Person.PersonId}/templates/{mine.Id}/delete?RedirectUrl={Uri.EscapeDataString(Outside)}");
        var page = client.Render<Delete>(p => p.Add(x => x.CustomerId, client.Person.PersonId).Add(x => x.TemplateId, mine.Id));

        // The fallback first offered is Other, the remaining own template.
        page.WaitForAssertion(() => Assert.Equal("Other", page.Find("#fallback-template").GetAttribute("value")));
        // Opening the dropdown and choosing Classic on MouseDown switches the fallback to the
        // stock template.
        page.WaitForAssertion(() => page.Find("#fallback-template").Click());
        page.WaitForAssertion(() => page.FindAll("[role=option]").Single(o => o.TextContent.Contains("Classic")).MouseDown());
        // The name "Mine" is not the slug, so the button stays disabled until "mine" is typed.
        page.WaitForAssertion(() => page.Find("#confirmationText").Input("Mine"));
        Assert.True(page.Find("button[type=submit]").HasAttribute("disabled"));
        page.WaitForAssertion(() => page.Find("#confirmationText").Input("mine"));
        page.WaitForAssertion(() => page.Find("form").Submit());

        page.WaitForState(() => client.Api.SentOf<DeleteCustomTemplateCommandV1>().Any());
        var sent = client.Api.SentOf<DeleteCustomTemplateCommandV1>().Single();
        // The command carries the deleted template and the chosen fallback.
        Assert.Equal((mine.Id, classic.Id), (sent.TemplateId, sent.FallbackTemplateId));
        // As with editing, the off-site RedirectUrl gives way to the dashboard.
        page.WaitForAssertion(() => Assert.Equal(navigation.BaseUri + "dashboard", navigation.Uri));
    }

    /// <summary>A redirect to another site, which the pages must not follow.</summary>
    private const string Outside = "https://example.org/elsewhere";

    [Fact]
    public async Task Own_templates_whose_first_load_failed_are_loaded_when_next_asked_for()
    {
        await using var client = new ClientHarness();
        var mine = client.Custom("Mine");
        var asked = 0;
        // The counter is bumped atomically, so exactly one call sees 1 and throws. Every later
        // call returns the harness's custom templates.
        client.Api.On<FetchCustomTemplatesForCustomerRequestV1>(r => Interlocked.Increment(ref asked) == 1
            ? throw new HttpRequestException("The network is down.")
            : new FetchCustomTemplatesForCustomerResponseV1(client.CustomTemplates.ToArray()));
        await Start(client);
        var templates = client.Services.GetRequiredService<TemplatesStateStore>();

        // Passes only once a later fetch has returned mine, since the first one always throws.
        await WaitFor(() => templates.ForPerson(client.Person.PersonId).Any(t => t.Id == mine.Id));
    }

    private static async Task Loaded(ClientHarness client)
    {
        await Start(client);
        var templates = client.Services.GetRequiredService<TemplatesStateStore>();
        // Reads the person's templates as the pages do, which asks for them if nothing has yet.
        await WaitFor(() => templates.ForPerson(client.Person.PersonId) != null
            && templates.HasLoadedCustomTemplatesForPerson(client.Person.PersonId) && templates.StockTemplates.Any());
    }
}

/// <summary>
/// Extension method seeding the harness with own templates.
/// </summary>
internal static class TemplateHarness
{
    public static CustomTemplateDto Custom(this ClientHarness client, string name)
    {
        // Each own template renders GivenName in bold, and its description is the name plus "
        // custom". It belongs to the person's personal organisation.
        var template = new CustomTemplateDto(Guid.NewGuid(), name, $"{name} custom", "<b>{{ GivenName }}</b>",
            client.Person.PersonalOrganizationId);
        client.CustomTemplates.Add(template);
        return template;
    }
}
