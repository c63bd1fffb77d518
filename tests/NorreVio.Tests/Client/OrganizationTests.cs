/*
 * Tests the organisation pages of the Blazor client against a simulated API, one scenario per
 * test. Each test creates a fresh `ClientHarness`, seeds it with people, memberships and
 * templates, and registers API handlers with `client.Api.On`. Most tests then call `Open` so that
 * one organisation is loaded as the current one. They render a page with bUnit, drive it through
 * `On`, `WaitFor` and `WaitForAssertion`, and check the commands captured by `SentOf` together
 * with the resulting markup or navigation URI. Seeding and handler registration come before
 * rendering, because the pages read their data from the stores once the harness has started.
 */
using System.Text;
using Blazored.Modal;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.DomainNames;
using NorreVio.Api.Contracts.Organizations.FieldDefaults;
using NorreVio.Api.Contracts.Organizations.Invitations;
using NorreVio.Api.Contracts.Organizations.Members;
using NorreVio.Api.Contracts.Organizations.Signatures;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Organizations.TermsOfService;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Common.Serialization;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations;
using NorreVio.App.Client.Pages.Organizations.BulkUpdates;
using NorreVio.App.Client.Pages.Organizations.Subscriptions;
using NorreVio.App.Client.Configuration;
using NorreVio.Api.Contracts.Organizations.Billing;
using NorreVio.App.Client.Pages.Organizations.Templates;
using SignatureEditor = NorreVio.App.Client.Pages.Signatures.SignatureEditor;
using NorreVio.App.Client.Shared;
using FieldDefaultsEdit = NorreVio.App.Client.Pages.Organizations.FieldDefaults.Edit;
using DomainNameList = NorreVio.App.Client.Pages.Organizations.DomainNames.List;
using MemberList = NorreVio.App.Client.Pages.Organizations.Members.List;
using Invite = NorreVio.App.Client.Pages.Organizations.Members.Invitations.Invite;
using TemplateList = NorreVio.App.Client.Pages.Organizations.Templates.List;
using static NorreVio.Tests.Client.ClientHarness;

namespace NorreVio.Tests.Client;

public class OrganizationTests
{
    /// <summary>
    /// Stock template shared by every test and added to each client by `Open`; its body joins
    /// position title, phone number and organisation with pipes. Asserting on text such as "|02
    /// 5550 1234|Acme Widgets" therefore shows which fields a preview filled and which it left
    /// empty.
    /// </summary>
    private static readonly StockTemplateDto _stock = new(Guid.NewGuid(), "Plain", "Plain.",
        "{{ PositionTitle }}|{{ PhoneNumber }}|{{ Organization }}");

    /// <summary>An organisation in which the person has the role, shown as the current one (as its route would).</summary>
    private static async Task<OrganizationReadDto> Open(ClientHarness client, OrganizationMembershipRole role = OrganizationMembershipRole.Administrator, Guid id = default)
    {
        // A default id gets a fresh Guid; a caller passes its own id when it has to seed data
        // owned by the organisation, such as custom templates or other memberships, before `Open`
        // runs.
        var organization = client.NewOrganization(id == default ? Guid.NewGuid() : id, "Acme Widgets");
        client.Memberships.Add(new OrganizationMembershipDto(Guid.NewGuid(), organization.Id, client.Person.PersonId, role));
        client.StockTemplates.Add(_stock);
        // Making `_stock` the default template means every preview in these tests renders its
        // pipe-separated body.
        organization.DefaultTemplateId = _stock.Id;
        // The seeding above happens before `Start`; the routing and the wait below happen after
        // it.
        client.Start();
        client.Route<OrganizationIdProvider>(organization.Id);
        var provider = client.Services.GetRequiredService<OrganizationProvider>();
        // Returns only once the provider holds this organisation, so each test begins with the
        // current organisation already loaded.
        await WaitFor(() => provider.Value.Name == organization.Name);
        return organization;
    }

    [Fact]
    public async Task Creating_an_organisation_sends_the_name_the_person_and_the_first_stock_template_then_opens_its_members()
    {
        await using var client = new ClientHarness();
        // The stock template named "Compact" comes first, so the assertion below proves that the
        // page picks the first stock template and not `_stock`.
        client.StockTemplates.AddRange([new StockTemplateDto(Guid.NewGuid(), "Compact", "", ""), _stock]);
        var id = Guid.NewGuid();
        client.Api.On<CreateOrganizationCommandV1>(c => new CreateOrganizationResponseV1(id));
        client.Start();
        // Waits until both stock templates are in the store, so the page sees the full list when
        // it picks the first one.
        await WaitFor(() => client.Services.GetRequiredService<TemplatesStateStore>().StockTemplates.Count == 2);

        var page = client.Render<Create>();
        await On(page, "#name", e => e.Change("Acme Widgets"));
        await On(page, "form", e => e.Submit());

        var command = Assert.Single(client.Api.SentOf<CreateOrganizationCommandV1>());
        // The person creating the organisation becomes its billing contact.
        Assert.Equal(("Acme Widgets", client.Person.PersonId, client.StockTemplates[0].Id),
            (command.Organization.Name, command.Organization.BillingContactId, command.DefaultTemplateId));
        // The members URL uses the id from the API's response, not one generated on the client.
        Assert.EndsWith($"organizations/{id}/members/List", client.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task Deleting_an_organisation_waits_for_its_slug_then_sends_the_delete_and_goes_to_the_dashboard()
    {
        await using var client = new ClientHarness();
        var organization = await Open(client);
        client.Api.On<DeleteOrganizationCommandV1>(c => new DeleteOrganizationResponseV1());

        var page = client.Render<Delete>(p => p.Add(d => d.OrganizationId, organization.Id));
        await On(page, "#confirmationText", e => e.Input("Acme Widgets"));
        // The organisation's display name doesn't count as confirmation; only its slug,
        // "acme-widgets", enables the submit button.
        Assert.True(page.Find("button[type=submit]").HasAttribute("disabled"));
        await On(page, "#confirmationText", e => e.Input("acme-widgets"));
        await On(page, "form", e => e.Submit());

        // The navigation follows the asynchronous delete, so it is polled for rather than checked
        // at once.
        page.WaitForAssertion(() => Assert.EndsWith("dashboard", client.Services.GetRequiredService<NavigationManager>().Uri));
        Assert.Equal(organization.Id, Assert.Single(client.Api.SentOf<DeleteOrganizationCommandV1>()).OrganizationId);
    }

    [Fact]
    public async Task An_administrator_is_sent_to_accept_the_organisations_terms_and_returned_to_the_page_asked_for()
    {
        await using var client = new ClientHarness();
        var navigation = client.Services.GetRequiredService<NavigationManager>();
        var organization = await Open(client);
        // Clearing `AcceptedTermsAt` after `Open` marks the terms as not yet accepted, which is
        // what makes the gate act.
        organization.AcceptedTermsAt = null;
        var members = $"organizations/{organization.Id}/members/List";
        // Navigating to the members page first gives the gate a page to put into `RedirectUrl`.
        navigation.NavigateTo(members);
        // The handler stamps the acceptance on the organisation, so that anything read afterwards
        // sees the terms as accepted.
        client.Api.On<AcceptOrganizationTermsOfServiceCommandV1>(c =>
        {
            organization.AcceptedTermsAt = NodaTime.SystemClock.Instance.GetCurrentInstant();
            return new AcceptOrganizationTermsOfServiceResponseV1();
        });

        client.Render<OrganizationTermsOfServiceGate>();
        await WaitFor(() => navigation.Uri.Contains($"organizations/{organization.Id}/accept-terms?RedirectUrl="));
        await On(client.Render<AcceptTermsOfService>(p => p.Add(a => a.OrganizationId, organization.Id)), "button", e => e.Click());

        // Ending on the members URL proves that the `RedirectUrl` was honoured after acceptance.
        await WaitFor(() => navigation.Uri.EndsWith(members));
        Assert.Single(client.Api.SentOf<AcceptOrganizationTermsOfServiceCommandV1>());
    }

    [Fact]
    public async Task Field_defaults_are_saved_by_mode_and_the_default_signature_preview_follows_them()
    {
        await using var client = new ClientHarness();
        var organization = await Open(client);
        client.Api.On<UpdateOrganizationFieldDefaultsCommandV1>(c => new UpdateOrganizationFieldDefaultsResponseV1());
        // A phone number on the organisation gives the preview a value that the disabled mode can
        // later remove.
        organization.PhoneNumber = "02 5550 1234";

        var page = client.Render<FieldDefaultsEdit>(p => p.Add(e => e.OrganizationId, organization.Id));
        // With no position title yet, `_stock` renders as an empty title, then the phone number,
        // then the organisation name.
        page.WaitForAssertion(() => Assert.Contains("|02 5550 1234|Acme Widgets", page.Markup));
        await On(page, "#PositionTitle", e => e.Change("Team member"));
        await On(page, "#mode-disabled-PhoneNumber", e => e.Change(true));
        // Location is set to enforce but is given no value, and the expected command below leaves
        // it out entirely; only fields with a value or a non-default mode are sent.
        await On(page, "#mode-enforce-Location", e => e.Change(true));
        await On(page, "form", e => e.Submit());

        var sent = Assert.Single(client.Api.SentOf<UpdateOrganizationFieldDefaultsCommandV1>()).FieldDefaults;
        // Phone number is sent with an empty value and the Disabled mode; position title is sent
        // with its typed value and the Default mode, in the order shown.
        Assert.Equal([("PhoneNumber", "", FieldDefaultMode.Disabled), ("PositionTitle", "Team member", FieldDefaultMode.Default)],
            sent.Select(d => (d.Key, d.Value, d.Mode)));
        // A cloned organisation carries the sent defaults, so the page is updated only through the
        // published change event and not by mutating the object it already holds.
        var saved = new ApiClientSerializer().Clone(organization);
        saved.FieldDefaults = sent;
        await client.Publish(new OrganizationChangedEventV1(saved));
        // The preview now shows "Team member", an empty phone slot because that field is disabled,
        // and the organisation name.
        page.WaitForAssertion(() => Assert.Contains("Team member||Acme Widgets", page.Markup));
    }

    [Fact]
    public async Task The_standing_page_shows_the_standing_when_it_arrives_after_the_page_opens()
    {
        await using var client = new ClientHarness();
        client.Services.GetRequiredService<ClientAppSettings>().PaymentsEnabled = true;
        var organization = await Open(client);
        // A standing of 0.5 is shown as 50%.
        client.Api.On<GoodStandingRequestV1>(r => new GoodStandingResponseV1(0.5m, new PlanUsageDto(2, 1, 0, 0, 0, 1)));
        // API responses are held until `release` is called, so the page renders before the
        // standing arrives.
        var release = client.Api.Hold();

        var page = client.Render<Standing>(p => p.Add(s => s.OrganizationId, organization.Id));
        Assert.Contains("<strong>%</strong>", page.Markup); // not yet known, rather than 0%
        release();
        // Once the held response is released, the page must redraw with the value that arrived
        // late.
        page.WaitForAssertion(() => Assert.Contains("<strong>50%</strong>", page.Markup));
    }

    [Fact]
    public async Task The_standing_page_asks_for_the_standing_of_the_organisation_it_is_moved_to()
    {
        await using var client = new ClientHarness();
        client.Services.GetRequiredService<ClientAppSettings>().PaymentsEnabled = true;
        var other = client.NewOrganization(Guid.NewGuid(), "Other Widgets");
        client.Memberships.Add(new OrganizationMembershipDto(Guid.NewGuid(), other.Id, client.Person.PersonId, OrganizationMembershipRole.Administrator));
        var organization = await Open(client);
        // The handler answers per organisation, 0.25 for the other one and 0.5 otherwise, so the
        // percentage shows which organisation was asked about.
        client.Api.On<GoodStandingRequestV1>(r => new GoodStandingResponseV1(r.OrganizationId == other.Id ? 0.25m : 0.5m, new PlanUsageDto(2, 1, 0, 0, 0, 1)));

        var page = client.Render<Standing>(p => p.Add(s => s.OrganizationId, organization.Id));
        page.WaitForAssertion(() => Assert.Contains("<strong>50%</strong>", page.Markup));
        // The route and the component parameter both change, as they would when navigating between
        // organisations.
        client.Route<OrganizationIdProvider>(other.Id);
        page.Render(p => p.Add(s => s.OrganizationId, other.Id));

        page.WaitForAssertion(() => Assert.Contains("<strong>25%</strong>", page.Markup));
    }

    [Fact]
    public async Task Members_whose_first_load_failed_are_loaded_when_next_asked_for()
    {
        await using var client = new ClientHarness();
        var organization = client.NewOrganization(Guid.NewGuid(), "Acme Widgets");
        client.Memberships.Add(new OrganizationMembershipDto(Guid.NewGuid(), organization.Id, client.Person.PersonId, OrganizationMembershipRole.Member));
        var asked = 0;
        // Only the first membership fetch for this organisation throws; `Interlocked.Increment`
        // counts the calls, so every later call returns the seeded memberships.
        client.Api.On<FetchOrganizationMembershipsRequestV1>(r => r.OrganizationId == organization.Id && Interlocked.Increment(ref asked) == 1
            ? throw new HttpRequestException("The network is down.")
            : new FetchOrganizationMembershipsResponseV1(client.Memberships.Where(m => m.OrganizationId == r.OrganizationId).ToArray()));
        // Starting the harness is what triggers the first, failing load.
        client.Start();
        var store = client.Services.GetRequiredService<OrganizationsStateStore>();

        // Polling `MembershipsFor` is what asks again; it only becomes non-empty after a second,
        // successful fetch.
        await WaitFor(() => store.MembershipsFor(organization.Id).Any());
    }

    [Fact]
    public async Task A_domain_name_is_removed_only_once_the_modal_confirms()
    {
        await using var client = new ClientHarness();
        var organization = await Open(client);
        // The names are given out of alphabetical order, and the table shows them sorted, so row 1
        // holds "widgets.example", which is `DomainNames[0]`.
        organization.DomainNames = [new DomainNameDto(Guid.NewGuid(), "widgets.example"), new DomainNameDto(Guid.NewGuid(), "acme.example")];
        client.Api.On<DeleteDomainNameCommandV1>(c => new DeleteDomainNameResponseV1());

        var page = client.Render<CascadingBlazoredModal>(p => p.AddChildContent<DomainNameList>(l => l.Add(d => d.OrganizationId, organization.Id)));
        Assert.Equal(["acme.example", "widgets.example"], page.FindAll("tbody td:first-child").Select(td => td.TextContent));
        // The click opens a modal, so it runs inside the renderer's dispatcher.
        await page.InvokeAsync(() => page.FindAll("tbody button")[1].Click());
        // The outline-secondary button dismisses the modal, and nothing may be sent.
        await On(page, "button.btn-outline-secondary", e => e.Click());
        Assert.Empty(client.Api.SentOf<DeleteDomainNameCommandV1>());
        await page.InvokeAsync(() => page.FindAll("tbody button")[1].Click());
        // The danger button confirms the removal, and the delete goes out only after this.
        await On(page, "button.btn-danger", e => e.Click());

        await WaitFor(() => client.Api.SentOf<DeleteDomainNameCommandV1>().Any());
        var command = Assert.Single(client.Api.SentOf<DeleteDomainNameCommandV1>());
        // Row 1 in the sorted table corresponds to `DomainNames[0]`, which shows that the id comes
        // from the row's data and not from its position.
        Assert.Equal((organization.Id, organization.DomainNames[0].Id), (command.OrganizationId, command.DomainNameId));
    }

    [Fact]
    public async Task A_refused_role_change_puts_the_members_role_back()
    {
        await using var client = new ClientHarness();
        var (id, colleague) = (Guid.NewGuid(), new PersonReadDto(Guid.NewGuid(), "Bob", "Builder", [], Guid.NewGuid()));
        // The colleague's membership is seeded under a fixed id before `Open`, so the organisation
        // has a second member to list.
        client.Memberships.Add(new OrganizationMembershipDto(Guid.NewGuid(), id, colleague.PersonId, OrganizationMembershipRole.Member));
        client.Api.On<FetchPeopleRequestV1>(r => new FetchPeopleResponseV1([client.Person, colleague]));
        var organization = await Open(client, id: id);
        // The API refuses the change with a 400 user error, as it would when the change would
        // leave the organisation without an administrator.
        client.Api.On<ChangeMemberRoleCommandV1>(c => throw new UserErrorApiClientException(
            new ProblemDetails("Invalid", "Invalid", 400, "An organisation needs at least one administrator.", "", new Dictionary<string, object>()), ""));

        var page = client.Render<MemberList>(p => p.Add(l => l.OrganizationId, organization.Id).Add(l => l.ViewMode, "List"));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tbody tr").Count));
        // This row is the current person's own row, the administrator trying to demote themselves;
        // it is looked up afresh each time because redraws replace the rows.
        var susan = () => page.FindAll("tbody tr").Single(tr => tr.TextContent.Contains("Susan"));
        await page.InvokeAsync(() => // in one step: a store's late event redraws the list, which drops an unsaved choice
        {
            susan().QuerySelector("select")!.Change(nameof(OrganizationMembershipRole.Member));
            susan().QuerySelector("form")!.Submit();
        });

        var command = Assert.Single(client.Api.SentOf<ChangeMemberRoleCommandV1>());
        // The command names the current person and carries the role that was chosen but refused.
        Assert.Equal((client.Person.PersonId, OrganizationMembershipRole.Member), (command.PersonId, command.Role));
        // After the refusal the select shows Administrator again, so the page doesn't display a
        // role that was never saved.
        page.WaitForAssertion(() => Assert.Equal(nameof(OrganizationMembershipRole.Administrator), susan().QuerySelector("select")!.GetAttribute("value")));
    }

    [Fact]
    public async Task An_invitation_left_at_the_role_the_page_shows_goes_out_as_a_Member()
    {
        await using var client = new ClientHarness();
        var organization = await Open(client);
        client.Api.On<InviteMemberCommandV1>(c => new InviteMemberResponseV1(Guid.NewGuid()));

        var page = client.Render<Invite>(p => p.Add(i => i.OrganizationId, organization.Id));
        await On(page, "#emailAddress", e => e.Change("dave@example.com"));
        await On(page, "form", e => e.Submit());

        var command = Assert.Single(client.Api.SentOf<InviteMemberCommandV1>());
        // The role select is left untouched, so the command carries the role the page shows by
        // default.
        Assert.Equal(("dave@example.com", OrganizationMembershipRole.Member), (command.EmailAddress, command.Role));
        // The select still reads Member after submitting, which shows that the page displays the
        // same role it sends.
        Assert.Equal(nameof(OrganizationMembershipRole.Member), page.Find("#role").GetAttribute("value"));
    }

    [Theory]
    [InlineData(OrganizationMembershipRole.Administrator)]
    [InlineData(OrganizationMembershipRole.Member)]
    public async Task Organisation_templates_offer_Edit_and_Delete_only_to_the_organisations_administrators(OrganizationMembershipRole role)
    {
        await using var client = new ClientHarness();
        var id = Guid.NewGuid();
        // A custom template owned by the organisation id that `Open` will use.
        client.CustomTemplates.Add(new CustomTemplateDto(Guid.NewGuid(), "Brand", "Ours.", "<p>{{ GivenName }}</p>", id));
        var organization = await Open(client, role, id);
        var organizations = client.Services.GetRequiredService<OrganizationsStateStore>();
        // As the header and the terms gate do, the person's memberships are loaded: they administer their personal organisation.
        await WaitFor(() => organizations.MembershipsFor(organization.Id).Any() && organizations.MembershipsFor(client.PersonalOrganization.Id).Any());

        var page = client.Render<TemplateList>(p => p.Add(l => l.OrganizationId, organization.Id));
        // Waiting for "Clone" ensures the template row has rendered before its links are counted.
        page.WaitForAssertion(() => Assert.Contains("Clone", page.Markup));

        // Administrators get Clone, Edit and Delete; plain members get only Clone.
        Assert.Equal(role == OrganizationMembershipRole.Administrator ? ["Clone", "Edit", "Delete"] : ["Clone"],
            page.FindAll("a").Select(a => a.TextContent.Trim()).Where(t => t is "Clone" or "Edit" or "Delete"));
    }

    [Fact]
    public async Task Applying_a_template_opened_directly_fetches_it_for_the_preview_and_sends_it_to_all_signatures()
    {
        await using var client = new ClientHarness();
        var id = Guid.NewGuid();
        var template = new CustomTemplateDto(Guid.NewGuid(), "Brand", "Ours.", "<p>Brand of {{ GivenName }}</p>", id);
        client.CustomTemplates.Add(template);
        var organization = await Open(client, id: id);
        client.Api.On<ApplyTemplateToAllSignaturesCommandV1>(c => new ApplyTemplateToAllSignaturesResponseV1());

        var page = client.Render<ApplyToAllSignatures>(p => p.Add(a => a.OrganizationId, organization.Id).Add(a => a.TemplateId, template.Id));
        // Opening the page directly leaves the template out of the store until it is fetched, so
        // the test waits for the fetch and then re-renders to get the preview.
        await WaitFor(() => client.Services.GetRequiredService<TemplatesStateStore>().Template(template.Id) != null);
        page.Render();
        Assert.Contains("Brand of", page.Markup);
        await On(page, "button", e => e.Click());

        var command = Assert.Single(client.Api.SentOf<ApplyTemplateToAllSignaturesCommandV1>());
        Assert.Equal((organization.Id, template.Id), (command.OrganizationId, command.TemplateId));
        // After applying, the page returns to the organisation's template page.
        Assert.EndsWith($"organizations/{organization.Id}/organization-template", client.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task Bulk_updates_download_the_members_signatures_as_CSV_and_upload_a_changed_file_back()
    {
        await using var client = new ClientHarness();
        var organization = await Open(client);
        // One member signature with a known phone number, which the CSV round trip below changes.
        var blob = new SignatureBlobDto(null, "bob@acme.example", "work", "Work", "For work.", _stock.Id)
            { GivenName = "Bob", FamilyName = "Builder", PhoneNumber = "0400 000 001", PositionTitle = "Builder" };
        client.Api.On<BulkSignaturesForOrganizationRequestV1>(r => new BulkSignaturesForOrganizationResponseV1([blob]));
        client.Api.On<BulkUpdateSignaturesForOrganizationCommandV1>(c => new UpdateSignaturesResponseV1());

        var page = client.Render<Upload>(p => p.Add(u => u.OrganizationId, organization.Id));
        await On(page, "button", e => e.Click());
        // The download goes through the `FileDownloader.download` JS call with the MIME type, the
        // file name and the file bytes as arguments.
        await WaitFor(() => client.JSInterop.Invocations["FileDownloader.download"].Any());
        var download = client.JSInterop.Invocations["FileDownloader.download"].Single();
        Assert.Equal(("text/csv", "Signatures for Acme Widgets.csv"), (download.Arguments[0], download.Arguments[1]));
        // Editing the downloaded text stands for a user changing the file before uploading it
        // again.
        var csv = Encoding.UTF8.GetString((byte[])download.Arguments[2]!).Replace("0400 000 001", "0400 000 002");
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText(csv, "signatures.csv"));

        await WaitFor(() => client.Api.SentOf<BulkUpdateSignaturesForOrganizationCommandV1>().Any());
        var uploaded = Assert.Single(Assert.Single(client.Api.SentOf<BulkUpdateSignaturesForOrganizationCommandV1>()).Signatures);
        // The uploaded row keeps the signature's address, slug and title and carries the new phone
        // number.
        Assert.Equal(("bob@acme.example", "work", "Builder", "0400 000 002"),
            (uploaded.SignatureEmailAddress, uploaded.SignatureSlug, uploaded.PositionTitle, uploaded.PhoneNumber));
        // A successful upload ends on the members page in Tile view.
        await WaitFor(() => client.Services.GetRequiredService<NavigationManager>().Uri.EndsWith($"organizations/{organization.Id}/members/Tile"));
    }

    [Fact]
    public async Task Bulk_updates_upload_a_row_that_leaves_out_its_trailing_empty_cells()
    {
        await using var client = new ClientHarness();
        var organization = await Open(client);
        client.Api.On<BulkUpdateSignaturesForOrganizationCommandV1>(c => new UpdateSignaturesResponseV1());
        var page = client.Render<Upload>(p => p.Add(u => u.OrganizationId, organization.Id));
        // The header lists seven columns, but the data row has only six cells, with the last,
        // PositionTitle, left out.
        var csv = $"SignatureEmailAddress,SignatureSlug,SignatureName,SignatureDescription,SignatureTemplateId,GivenName,PositionTitle\n" +
            $"bob@acme.example,work,Work,For work.,{_stock.Id},Bob";

        // Upload can start only once the `InputFile` component has rendered.
        page.WaitForAssertion(() => page.FindComponent<InputFile>());
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText(csv, "signatures.csv"));

        await WaitFor(() => client.Api.SentOf<BulkUpdateSignaturesForOrganizationCommandV1>().Any());
        var uploaded = Assert.Single(Assert.Single(client.Api.SentOf<BulkUpdateSignaturesForOrganizationCommandV1>()).Signatures);
        // The missing trailing cell is read as an empty string rather than failing the row.
        Assert.Equal(("bob@acme.example", "Bob", ""), (uploaded.SignatureEmailAddress, uploaded.GivenName, uploaded.PositionTitle));
    }

    [Fact]
    public async Task A_personal_signature_moves_to_an_organisations_address_only_once_confirmed_and_takes_its_template()
    {
        await using var client = new ClientHarness();
        var home = new StockTemplateDto(Guid.NewGuid(), "Home", "Homely.", "<p>{{ GivenName }} at home</p>");
        client.StockTemplates.Add(home);
        var organization = await Open(client);
        // A work address belonging to the organisation, added to the person's own addresses.
        var work = new EmailAddressDto(Guid.NewGuid(), "susan@acme.example", organization.Id, false);
        client.Person.EmailAddresses = [.. client.Person.EmailAddresses, work];
        client.Route<PersonIdProvider>(client.Person.PersonId);
        // The editor needs the current person loaded before it can offer the person's addresses.
        await WaitFor(() => client.Services.GetRequiredService<PersonProvider>().Value != null);
        var signature = new SignatureUpdateDto(Guid.NewGuid(), client.Person.PersonId, "home", "Home", "At home.",
            client.Person.EmailAddresses[0].Id, home.Id, new Dictionary<string, string> { ["GivenName"] = "Susan" });
        SignatureUpdateDto? saved = null;

        var page = client.Render<CascadingBlazoredModal>(p => p.AddChildContent<SignatureEditor>(e => e
            .Add(x => x.EditModel, signature).Add(x => x.IsExistingSignature, true).Add(x => x.SubmitButtonText, "Save")
            .Add(x => x.OnValidSubmit, (SignatureUpdateDto s) => saved = s)));
        // Choosing the organisation's address opens a confirmation modal rather than changing it
        // at once.
        await On(page, "#emailAddress", e => e.Change(work.Id.ToString()));
        await On(page, "button.btn-outline-secondary", e => e.Click());
        // Cancelling with the outline-secondary button leaves the signature on its original
        // address.
        Assert.Equal(client.Person.EmailAddresses[0].Id, signature.EmailAddressId);
        await On(page, "#emailAddress", e => e.Change(work.Id.ToString()));
        // The primary button that isn't the form's submit confirms the move in the modal.
        await On(page, "button.btn-primary:not([type=submit])", e => e.Click());
        await WaitFor(() => signature.EmailAddressId == work.Id);
        await On(page, "form", e => e.Submit());

        // The editor edits and submits the very instance it was given.
        Assert.Same(signature, saved);
        // After the move, the signature takes the organisation's default template, `_stock`, and
        // its EmailAddress field is set to the new address.
        Assert.Equal((work.Id, _stock.Id, "susan@acme.example"), (saved!.EmailAddressId, saved.TemplateId, saved.Fields["EmailAddress"]));
    }
}
