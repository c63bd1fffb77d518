/*
 * Drives the signature pages (list, create, edit, delete, setup) through bUnit against the
 * ClientHarness. Stock templates, signatures and email addresses are seeded before the client
 * starts, and API replies are registered per command type. Start routes the signed-in person's id
 * and waits for the person. SignaturesLoaded waits for that person's signatures, and Settled waits
 * out re-renders before a click. Changes a page must follow reach it through events the test
 * publishes itself. The SignatureHarness helpers build the seed data, and Signature relies on
 * Stock having run first.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using NorreVio.Api.Contracts.Extensions;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Templates;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Signatures;
using static NorreVio.Tests.Client.ClientHarness;

namespace NorreVio.Tests.Client;

public class SignatureTests
{
    [Fact]
    public async Task The_list_shows_the_signatures_and_an_archived_one_only_when_asked_for_until_it_is_unarchived()
    {
        await using var client = new ClientHarness();
        client.Stock("Classic");
        var home = client.Signature("Home");
        client.Signature("Work");
        await Start(client);
        client.Api.On<ArchiveSignatureCommandV1>(c => new ArchiveSignatureResponseV1());
        client.Api.On<UnarchiveSignatureCommandV1>(c => new UnarchiveSignatureResponseV1());
        await SignaturesLoaded(client);
        var page = client.Render<List>(p => p.Add(x => x.PersonId, client.Person.PersonId));
        // Titles follow the seeding order, Home then Work; WaitForAssertion retries until the
        // store's signatures have rendered.
        page.WaitForAssertion(() => Assert.Equal(["Home", "Work"], page.FindAll("h3.card-title").Select(e => e.TextContent)));

        // Without this wait the click below can land on markup that a late re-render replaces, so
        // its handler never runs.
        await Settled(page);
        // First picks Home, the first card in the list.
        page.WaitForAssertion(() => page.FindAll("a").First(a => a.TextContent == "Archive").Click());
        // The registered reply carries no new state, so the test marks the signature archived
        // itself and publishes the change for the list to hide it.
        home.IsArchived = true;
        await client.Publish(new SignatureChangedEventV1(home));
        page.WaitForAssertion(() => Assert.Equal(["Work"], page.FindAll("h3.card-title").Select(e => e.TextContent)));
        await Settled(page);
        // Ticking the box brings archived signatures back, so exactly one Unarchive link exists:
        // Home's.
        page.WaitForAssertion(() => page.Find("#show-archived").Change(true));
        page.WaitForAssertion(() => page.FindAll("a").Single(a => a.TextContent == "Unarchive").Click());

        // Each command was sent exactly once, both for Home.
        Assert.Equal(home.Id, client.Api.SentOf<ArchiveSignatureCommandV1>().Single().SignatureId);
        Assert.Equal(home.Id, client.Api.SentOf<UnarchiveSignatureCommandV1>().Single().SignatureId);
    }

    [Fact]
    public async Task Creating_sends_the_prefilled_fields_the_chosen_name_as_slug_and_previews_the_template()
    {
        await using var client = new ClientHarness();
        var classic = client.Stock("Classic");
        await Start(client);
        client.Api.On<CreateSignatureCommandV1>(c => new CreateSignatureResponseV1(Guid.NewGuid()));
        var page = client.Render<Create>(p => p.Add(x => x.PersonId, client.Person.PersonId));
        // The preview renders the stock template's GivenName and FamilyName placeholders with the
        // person's names, so the fields were prefilled before anything was typed.
        page.WaitForAssertion(() => Assert.Contains("<b>Susan Chandler</b>", page.Find("iframe").GetAttribute("srcdoc")));
        await Settled(page);

        // A submit with no name is refused by validation: no command reaches the API.
        page.WaitForAssertion(() => page.Find("form").Submit());
        Assert.Empty(client.Api.SentOf<CreateSignatureCommandV1>());
        page.WaitForAssertion(() => page.Find("#name").Change("Work Mail"));
        page.WaitForAssertion(() => page.Find("#description").Change("For work"));
        page.WaitForAssertion(() => page.Find("form").Submit());

        page.WaitForState(() => client.Api.SentOf<CreateSignatureCommandV1>().Any());
        // The slug comes from the typed name: "Work Mail" becomes "work-mail". The template
        // defaults to the only stock template, and the email address to the person's first one.
        var sent = client.Api.SentOf<CreateSignatureCommandV1>().Single().Signature;
        Assert.Equal(("work-mail", classic.Id, client.Person.EmailAddresses[0].Id, "Susan"),
            (sent.Slug, sent.TemplateId, sent.EmailAddressId, sent.Fields["GivenName"]));
        // After saving, the page returns to the person's signature list.
        Assert.EndsWith($"person/{client.Person.PersonId}/signatures", client.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task Creating_prefills_the_form_when_the_person_arrives_after_the_page_opens()
    {
        await using var client = new ClientHarness();
        var classic = client.Stock("Classic");
        // Starts without routing the person id, so the page opens before the person is known.
        client.Start();
        client.Api.On<CreateSignatureCommandV1>(c => new CreateSignatureResponseV1(Guid.NewGuid()));
        // Waits for the stock templates alone, leaving the person as the only late input.
        await WaitFor(() => client.Services.GetRequiredService<TemplatesStateStore>().StockTemplates.Any());
        var page = client.Render<Create>(p => p.Add(x => x.PersonId, client.Person.PersonId));
        // The person id arrives only now, after the page has rendered.
        client.Route<PersonIdProvider>(client.Person.PersonId);

        page.WaitForAssertion(() => page.Find("#name").Change("Work Mail"));
        page.WaitForAssertion(() => page.Find("#description").Change("For work"));
        page.WaitForAssertion(() => page.Find("form").Submit());

        page.WaitForState(() => client.Api.SentOf<CreateSignatureCommandV1>().Any());
        var sent = client.Api.SentOf<CreateSignatureCommandV1>().Single().Signature;
        // PersonId in the command must come from the late route value.
        Assert.Equal((client.Person.PersonId, classic.Id, client.Person.EmailAddresses[0].Id, "Susan"),
            (sent.PersonId, sent.TemplateId, sent.EmailAddressId, sent.Fields["GivenName"]));
    }

    [Fact]
    public async Task Creating_prefills_the_form_when_the_stock_templates_arrive_after_the_person()
    {
        await using var client = new ClientHarness();
        await Start(client);
        client.Api.On<CreateSignatureCommandV1>(c => new CreateSignatureResponseV1(Guid.NewGuid()));
        var page = client.Render<Create>(p => p.Add(x => x.PersonId, client.Person.PersonId));
        await Settled(page);
        // No stock template exists until here; adding one to the harness and publishing the change
        // is what the open page must react to.
        var classic = client.Stock("Classic");
        await client.Publish(new StockTemplateChangedEventV1(classic));

        // The preview appearing shows the page picked up the late template.
        page.WaitForAssertion(() => Assert.Contains("<b>Susan Chandler</b>", page.Find("iframe").GetAttribute("srcdoc")));
        await Settled(page);
        page.WaitForAssertion(() => page.Find("#name").Change("Work Mail"));
        page.WaitForAssertion(() => page.Find("#description").Change("For work"));
        page.WaitForAssertion(() => page.Find("form").Submit());

        page.WaitForState(() => client.Api.SentOf<CreateSignatureCommandV1>().Any());
        Assert.Equal(classic.Id, client.Api.SentOf<CreateSignatureCommandV1>().Single().Signature.TemplateId);
    }

    [Fact]
    public async Task Editing_saves_another_template_and_changed_fields_then_returns_where_it_was_opened_from()
    {
        await using var client = new ClientHarness();
        client.Stock("Classic");
        var compact = client.Stock("Compact");
        var signature = client.Signature("Work");
        client.Api.On<UpdateSignatureCommandV1>(c => new UpdateSignatureResponseV1());
        await Start(client);
        await SignaturesLoaded(client);
        var navigation = client.Services.GetRequiredService<NavigationManager>();
        var list = $"person/{client.Person.PersonId}/signatures";
        // Opens the edit URL with a RedirectUrl of "/" plus the escaped list path, which is where
        // the page must go back to after saving.
        navigation.NavigateTo($"{list}/{signature.Id}/edit?RedirectUrl=%2F{Uri.EscapeDataString(list)}");
        var page = client.Render<Edit>(p => p.Add(x => x.PersonId, client.Person.PersonId).Add(x => x.SignatureId, signature.Id));

        // The template picker is a dropdown: clicking opens it, and an option is chosen on
        // MouseDown, not Click.
        page.WaitForAssertion(() => page.Find("#template").Click());
        page.WaitForAssertion(() => page.FindAll("[role=option]").Single(o => o.TextContent.Contains("Compact")).MouseDown());
        // Each signature field gets an input whose id is the field key.
        page.WaitForAssertion(() => page.Find("#PositionTitle").Change("Lead"));
        page.WaitForAssertion(() => page.Find("form").Submit());

        page.WaitForState(() => client.Api.SentOf<UpdateSignatureCommandV1>().Any());
        var sent = client.Api.SentOf<UpdateSignatureCommandV1>().Single().Signature;
        // The slug stays "work", from the original name, while the template and the changed field
        // are new.
        Assert.Equal((signature.Id, "work", compact.Id, "Lead"), (sent.Id, sent.Slug, sent.TemplateId, sent.Fields["PositionTitle"]));
        // The page follows the local RedirectUrl.
        Assert.EndsWith(list, navigation.Uri);
    }

    [Fact]
    public async Task Editing_a_signature_on_its_organisations_own_template_loads_that_template_for_the_form_and_preview()
    {
        await using var client = new ClientHarness();
        client.Stock("Classic");
        var organization = client.NewOrganization(Guid.NewGuid(), "Acme Widgets");
        // A custom template owned by the new organisation, not a stock one; its html uses only
        // GivenName.
        var brand = new CustomTemplateDto(Guid.NewGuid(), "Brand", "Ours.", "<p>Brand of {{ GivenName }}</p>", organization.Id);
        client.CustomTemplates.Add(brand);
        var work = new EmailAddressDto(Guid.NewGuid(), "susan@acme.example", organization.Id, false);
        // Appends an address of that organisation so the signature can use it.
        client.Person.EmailAddresses = [.. client.Person.EmailAddresses, work];
        var signature = client.Signature("Work");
        (signature.EmailAddressId, signature.TemplateId) = (work.Id, brand.Id);
        await Start(client);
        await SignaturesLoaded(client);

        var page = client.Render<Edit>(p => p.Add(x => x.PersonId, client.Person.PersonId).Add(x => x.SignatureId, signature.Id));
        // GivenName in the preview comes from the signature's own fields, so the page had to load
        // the organisation's template to render this.
        page.WaitForAssertion(() => Assert.Contains("<p>Brand of Susan</p>", page.Find("iframe").GetAttribute("srcdoc")));
        // The name input is filled from the loaded signature.
        Assert.Equal("Work", page.Find("#name").GetAttribute("value"));
    }

    [Fact]
    public async Task Deleting_waits_for_the_slug_to_be_typed_then_deletes_and_returns_to_the_list()
    {
        await using var client = new ClientHarness();
        client.Stock("Classic");
        // The name "Work Mail" gives the slug "work-mail", which is what has to be typed.
        var signature = client.Signature("Work Mail");
        await Start(client);
        client.Api.On<DeleteSignatureCommandV1>(c => new DeleteSignatureResponseV1());
        await SignaturesLoaded(client);
        var page = client.Render<Delete>(p => p.Add(x => x.PersonId, client.Person.PersonId).Add(x => x.SignatureId, signature.Id));
        page.WaitForElement("#confirmationText");
        await Settled(page);

        // A prefix of the slug is not enough: the submit button stays disabled.
        page.WaitForAssertion(() => page.Find("#confirmationText").Input("work"));
        Assert.True(page.Find("button[type=submit]").HasAttribute("disabled"));
        // Only the full slug enables submitting.
        page.WaitForAssertion(() => page.Find("#confirmationText").Input("work-mail"));
        page.Find("form").Submit();

        // The delete carries the signature's id, and the page then goes back to the list.
        page.WaitForAssertion(() => Assert.Equal(signature.Id, client.Api.SentOf<DeleteSignatureCommandV1>().Single().SignatureId));
        Assert.EndsWith($"person/{client.Person.PersonId}/signatures", client.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task Setup_shows_the_snippet_linking_the_rendered_signature_and_each_email_clients_steps()
    {
        await using var client = new ClientHarness();
        client.Stock("Classic");
        var signature = client.Signature("Work");
        await Start(client);

        await SignaturesLoaded(client);
        var page = client.Render<Setup>(p => p.Add(x => x.PersonId, client.Person.PersonId).Add(x => x.SignatureId, signature.Id));

        // The snippet links to the signature's page and embeds its image, both from the URIs built
        // in Signature.
        page.WaitForAssertion(() => Assert.Equal($"{signature.Href}", page.Find("#snippet a").GetAttribute("href")));
        Assert.Equal($"{signature.Src}", page.Find("#snippet img").GetAttribute("src"));
        // Guidance appears both for a named email client and for manual setup.
        Assert.Contains("Setting up with Gmail", page.Markup);
        Assert.Contains("Setting up manually", page.Markup);
    }

    /// <summary>
    /// Starts the stores, with the route's person id being the signed-in person's.
    /// </summary>
    internal static async Task Start(ClientHarness client)
    {
        client.Start();
        client.Route<PersonIdProvider>(client.Person.PersonId);
        // Returns only once the person provider holds the person, so pages render with it known.
        await WaitFor(() => client.Services.GetRequiredService<PersonProvider>().Value != null);
    }

    /// <summary>
    /// Waits until the signature store reports that this person's signatures have loaded.
    /// </summary>
    private static async Task SignaturesLoaded(ClientHarness client) =>
        await WaitFor(() => client.Services.GetRequiredService<SignatureStateStore>().HasLoadedSignaturesFor(client.Person.PersonId));

    /// <summary>Waits until the stores' late events stop re-rendering the page, so a click finds its handler.</summary>
    internal static async Task Settled<T>(IRenderedComponent<T> page) where T : IComponent
    {
        // Polls RenderCount every 100 ms and stops once two readings match, or after 40 rounds
        // (about 4 s). Example: counts 3, 5, 5 stop after the second delay. The first round always
        // runs, because count starts at -1.
        for (var (i, count) = (0, -1); i < 40 && count != page.RenderCount; i++, await Task.Delay(100)) count = page.RenderCount;
    }
}

/// <summary>
/// Extension methods seeding the harness with stock templates and signatures.
/// </summary>
internal static class SignatureHarness
{
    public static StockTemplateDto Stock(this ClientHarness client, string name)
    {
        // Each stock template renders GivenName and FamilyName in bold, and its description is the
        // name plus " stock".
        var template = new StockTemplateDto(Guid.NewGuid(), name, $"{name} stock", "<b>{{ GivenName }} {{ FamilyName }}</b>");
        client.StockTemplates.Add(template);
        return template;
    }

    public static SignatureReadDto Signature(this ClientHarness client, string name)
    {
        var (person, id) = (client.Person, Guid.NewGuid());
        // The slug comes from name.ToSlug(), so "Work Mail" becomes "work-mail". The signature
        // always takes the person's first address and the first stock template, so Stock must have
        // been called before. Its only field is GivenName, and Src and Href are loopback URIs
        // under the person and signature ids.
        var signature = new SignatureReadDto(id, person.PersonId, name.ToSlug(), name, $"{name} mail",
            person.EmailAddresses[0].Id, client.StockTemplates[0].Id, new() { ["GivenName"] = "Susan" },
            new Uri($"http://127.0.0.1/person/{person.PersonId}/signature/{id}/sig.png"),
            new Uri($"http://127.0.0.1/person/{person.PersonId}/signature/{id}/index.html"));
        client.Signatures.Add(signature);
        return signature;
    }
}
