/*
 * Drives the profile pages through bUnit against the ClientHarness: details, email addresses with
 * their verification and conversion, contact preferences, membership invitations with their
 * badges, account merging and account deletion. Started waits until LoggedInPersonStateStore holds
 * the signed-in person, so pages render with it. Each test registers the API replies it needs,
 * then reads back what was sent. Where a page must follow a change, the test publishes the event
 * itself.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using NorreVio.Api.Contracts.EmailAddresses;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Invitations;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.ContactPreferences;
using NorreVio.Api.Contracts.Person.Invitations;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Profile;
using NorreVio.App.Client.Pages.Profile.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Tests.Client;
using static NorreVio.Tests.Client.ClientHarness;

namespace NorreVio.Tests;

public class ProfileTests
{
    /// <summary>The client started, once the signed-in person has arrived in its store.</summary>
    private static async Task<ClientHarness> Started(ClientHarness client)
    {
        client.Start();
        var store = client.Services.GetRequiredService<LoggedInPersonStateStore>();
        await WaitFor(() => store.LoggedInPerson != null);
        // Returning the client lets a test create, start and dispose it in one using declaration.
        return client;
    }

    [Fact]
    public async Task Saving_details_sends_the_changed_names_phone_and_picture_of_the_signed_in_person()
    {
        await using var client = await Started(new ClientHarness());
        client.Api.On<UpdatePersonCommandV1>(c => new UpdatePersonResponseV1());

        var page = client.Render<Details>();
        await On(page, "#givenName", e => e.Change("Sue"));
        await On(page, "#phoneNumber", e => e.Change("+61 400 111 222"));
        await On(page, "#profilePictureUrl", e => e.Input("https://example.com/sue.png"));
        await On(page, "form", e => e.Submit());

        // The family name was not touched, so it goes out unchanged beside the edited fields.
        var sent = Assert.Single(client.Api.SentOf<UpdatePersonCommandV1>()).Person;
        Assert.Equal((client.Person.PersonId, "Sue", "Chandler", "+61 400 111 222", "https://example.com/sue.png"),
            (sent.PersonId, sent.GivenName, sent.FamilyName, sent.PhoneNumber, sent.ProfilePictureUrl?.ToString()));
    }

    [Fact]
    public async Task Email_addresses_are_listed_in_order_and_a_valid_new_one_is_registered_for_the_person()
    {
        // Not yet under a using, so the person's addresses can be changed before starting; the
        // using declaration below takes over disposal.
        var client = new ClientHarness();
        // Adds a second address that sorts before the first one.
        client.Person.EmailAddresses = [.. client.Person.EmailAddresses, new EmailAddressDto(Guid.NewGuid(), "chandler@example.com", client.Person.PersonId, false)];
        await using var _ = await Started(client);
        var sent = new List<(Guid, string)>(); // the page clears its command once sent
        // The handler copies the person id and address at the moment the command is sent.
        client.Api.On<RegisterEmailAddressCommandV1>(c => { sent.Add((c.PersonId, c.EmailAddress)); return new RegisterEmailAddressResponseV1(); });

        var page = client.Render<EmailAddresses>();
        // The added address is listed first, so the page orders by address rather than by the
        // order they were added.
        page.WaitForAssertion(() => Assert.Equal(["chandler@example.com", "susan@example.com"],
            page.FindAll("tbody tr td:first-child").Select(td => td.TextContent)));
        // Not a valid address, so submitting sends nothing.
        await On(page, "#emailAddress", e => e.Change("sue at home"));
        await On(page, "form", e => e.Submit());
        Assert.Empty(sent);
        await On(page, "#emailAddress", e => e.Change("sue@home.example.com"));
        await On(page, "form", e => e.Submit());

        Assert.Equal((client.Person.PersonId, "sue@home.example.com"), Assert.Single(sent));
        // After registering, the input is cleared.
        page.WaitForAssertion(() => Assert.Equal("", page.Find("#emailAddress").GetAttribute("value")));
    }

    [Fact]
    public async Task A_verification_link_sends_its_token_once_and_goes_on_to_the_addresses_and_a_made_up_one_shows_the_API_message()
    {
        await using var client = await Started(new ClientHarness());
        // Only the token "emailed" verifies. Any other throws a user error whose problem details
        // carry the message the page must show.
        client.Api.On<VerifyEmailAddressCommandV1>(c => c.EmailAddressVerificationToken == "emailed" ? new VerifyEmailAddressResponseV1()
            : throw new UserErrorApiClientException(new ProblemDetails("", "This verification link is unknown or has already been used.", 400, "", "", new Dictionary<string, object>()), ""));
        var alerts = client.Services.GetRequiredService<IAlertCollection>();
        var navigation = client.Services.GetRequiredService<NavigationManager>();

        var page = client.Render<VerifyEmailAddress>(p => p.Add(v => v.EmailAddressVerificationToken, "emailed"));
        // A successful verification navigates to the address list.
        await WaitFor(() => navigation.Uri.EndsWith("/profile/email-addresses"));
        // Rendering again with the same token must not send it a second time.
        page.Render(p => p.Add(v => v.EmailAddressVerificationToken, "emailed"));
        // Moves away, so the next wait sees a fresh navigation back.
        navigation.NavigateTo("/");
        // A made-up token fails, yet the page still goes on to the addresses.
        client.Render<VerifyEmailAddress>(p => p.Add(v => v.EmailAddressVerificationToken, "made-up"));
        await WaitFor(() => navigation.Uri.EndsWith("/profile/email-addresses"));

        // Each token went out exactly once, in order.
        Assert.Equal(["emailed", "made-up"], client.Api.SentOf<VerifyEmailAddressCommandV1>().Select(c => c.EmailAddressVerificationToken));
        // One information alert for the success and one error alert with the API's message,
        // compared after trimming.
        Assert.Equal([(Severity.Information, "Your email address has been verified."), (Severity.Error, "This verification link is unknown or has already been used.")],
            alerts.Alerts.Select(a => (a.Severity, a.Message.Trim())));
    }

    [Fact]
    public async Task A_shared_mailbox_is_converted_to_an_individual_one_and_the_page_follows_the_changed_person()
    {
        await using var client = await Started(new ClientHarness());
        var address = client.Person.EmailAddresses[0];
        client.Api.On<ConvertEmailAddressToIndividualMailboxCommandV1>(c => new ConvertEmailAddressToIndividualMailboxResponseV1());

        var page = client.Render<EmailAddress>(p => p.Add(e => e.EmailAddressId, address.Id));
        // The primary button sends the conversion for this address.
        await On(page, "button.btn-primary", e => e.Click());
        Assert.Equal(address.Id, Assert.Single(client.Api.SentOf<ConvertEmailAddressToIndividualMailboxCommandV1>()).EmailAddressId);
        // The test changes the address and publishes the person, and the page must re-render from
        // that.
        address.IsSharedMailbox = false;
        await client.Publish(new PersonChangedEventV1(client.Person));

        // The button now offers the opposite conversion.
        page.WaitForAssertion(() => Assert.Equal("Convert to shared mailbox", page.Find("button.btn-primary").TextContent));
    }

    [Fact]
    public async Task Opting_in_and_then_out_sends_each_choice()
    {
        await using var client = await Started(new ClientHarness());
        client.Api.On<UpdateContactPreferencesCommandV1>(c => new UpdateContactPreferencesResponseV1());

        var page = client.Render<EmailPreferences>();
        // Opting in is the primary button and opting out the outline one; each click sends its own
        // command.
        await On(page, "button.btn-primary", e => e.Click());
        await On(page, "button.btn-outline-secondary", e => e.Click());

        Assert.Equal([true, false], client.Api.SentOf<UpdateContactPreferencesCommandV1>().Select(c => c.ReceiveMarketingEmails));
    }

    [Fact]
    public async Task Accepting_one_invitation_and_declining_the_other_empties_the_list_and_the_profile_badge_follows()
    {
        await using var client = new ClientHarness();
        var (acme, beta) = (Guid.NewGuid(), Guid.NewGuid());
        List<InvitationReadDto> pending =
        [
            new(acme, Guid.NewGuid(), "Acme Widgets", OrganizationMembershipRole.Member, "Bob Boss"),
            new(beta, Guid.NewGuid(), "Beta Co", OrganizationMembershipRole.Member, "Bob Boss"),
        ];
        // Accepting and declining remove the invitation from pending, so every later fetch returns
        // fewer.
        client.Api.On<PendingInvitationsRequestV1>(r => new PendingInvitationsResponseV1(pending.ToArray()))
            .On<AcceptMembershipInvitationCommandV1>(c => { pending.RemoveAll(i => i.Id == c.InvitationId); return new AcceptMembershipInvitationResponseV1(); })
            .On<DeclineMembershipInvitationCommandV1>(c => { pending.RemoveAll(i => i.Id == c.InvitationId); return new DeclineMembershipInvitationResponseV1(); });
        await Started(client);

        // The layout holds the badge and renders the invitation list as its body.
        var layout = client.Render<ProfileLayout>(p => p.Add(l => l.Body, b => { b.OpenComponent<Invitations>(0); b.CloseComponent(); }));
        layout.WaitForAssertion(() => Assert.Equal("2", layout.Find(".badge").TextContent));
        // Accepts the first row, the first invitation; the badge drops from 2 to 1.
        await On(layout, "tbody tr:first-child button.btn-primary", e => e.Click());
        layout.WaitForAssertion(() => Assert.Equal("1", layout.Find(".badge").TextContent));
        // The remaining invitation is now the first row, so this declines the second one.
        await On(layout, "tbody tr:first-child button.btn-outline-secondary", e => e.Click());

        // With none left, the badge disappears and the list says so.
        layout.WaitForAssertion(() => Assert.Empty(layout.FindAll(".badge")));
        Assert.Contains("no pending invitations", layout.Markup);
        // Accept went to the first invitation and decline to the second, each once.
        Assert.Equal((acme, beta), (Assert.Single(client.Api.SentOf<AcceptMembershipInvitationCommandV1>()).InvitationId,
            Assert.Single(client.Api.SentOf<DeclineMembershipInvitationCommandV1>()).InvitationId));
    }

    [Fact]
    public async Task The_header_badge_follows_an_invitation_issued_after_it_rendered()
    {
        await using var client = await Started(new ClientHarness());
        var header = client.Render<Header>();
        // Waits for the header to show the person's name before anything changes.
        header.WaitForAssertion(() => Assert.Contains("Susan Chandler", header.Markup));
        var invitation = new InvitationReadDto(Guid.NewGuid(), Guid.NewGuid(), "Acme Widgets", OrganizationMembershipRole.Member, "Bob Boss");
        // The reply with one invitation is registered only after the header has rendered.
        client.Api.On<PendingInvitationsRequestV1>(r => new PendingInvitationsResponseV1([invitation]));

        await client.Publish(new InvitationIssuedEventV1(invitation));

        // The header shows the count in three places, each now 1.
        header.WaitForAssertion(() => Assert.Equal(["1", "1", "1"], header.FindAll(".badge").Select(b => b.TextContent)));
    }

    [Fact]
    public async Task Merging_is_sent_only_once_it_is_understood_and_then_the_form_is_cleared()
    {
        await using var client = await Started(new ClientHarness());
        var sent = new List<string>(); // the page clears its command once sent
        client.Api.On<ConsolidateAccountCommandV1>(c => { sent.Add(c.EmailAddress); return new ConsolidateAccountResponseV1(); });

        var page = client.Render<Consolidate>();
        await On(page, "#emailAddress", e => e.Change("sue@work.example.com"));
        // An address alone does not enable merging; the understanding box must be ticked.
        Assert.True(page.Find("button[type=submit]").HasAttribute("disabled"));
        await On(page, "#understood", e => e.Change(true));
        await On(page, "form", e => e.Submit());

        Assert.Equal("sue@work.example.com", Assert.Single(sent));
        // After sending, submit is disabled again and the address input is empty.
        page.WaitForAssertion(() => Assert.True(page.Find("button[type=submit]").HasAttribute("disabled")));
        Assert.Equal("", page.Find("#emailAddress").GetAttribute("value"));
    }

    [Fact]
    public async Task The_account_is_deleted_only_once_the_sentence_is_typed_exactly()
    {
        await using var client = await Started(new ClientHarness());
        client.Api.On<DeletePersonCommandV1>(c => new DeletePersonResponseV1());

        var page = client.Render<NorreVio.App.Client.Pages.Profile.Delete>();
        await On(page, "#confirmationText", e => e.Input("I understand the consequences. Permanently delete my account"));
        // The sentence without its final full stop keeps the button disabled.
        Assert.True(page.Find("button[type=submit]").HasAttribute("disabled"));
        await On(page, "#confirmationText", e => e.Input("I understand the consequences. Permanently delete my account."));
        await On(page, "form", e => e.Submit());

        // Only the exact sentence sent the delete, and only once.
        Assert.Single(client.Api.SentOf<DeletePersonCommandV1>());
    }
}
