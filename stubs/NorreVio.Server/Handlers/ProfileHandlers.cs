// Stand-in of NorreVio's back end: the signed-in person's profile and account: details, email
// addresses, contact preferences, invitations, consolidating another account and deleting the
// account. Sending mail is a mail service's work and is not done here: registering an address prints
// the verification link it would have mailed ("[mail] ... verification link ..."), and opening that
// link (VerifyEmailAddressCommandV1) adds the address to the person.
using NorreVio.Api.Contracts.EmailAddresses;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Invitations;
using NorreVio.Api.Contracts.Organizations.Members;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.ContactPreferences;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Common.Routes.Client.Pages.Profile;

namespace NorreVio.Server;

public static class ProfileHandlers
{
    public static void Register(Handlers h) => h
        .Register((Call c, UpdatePersonCommandV1 r) =>
        {
            var me = c.Me;
            if (r.PersonId != me.PersonId) throw ApiProblem.Forbidden("You can only change your own details.");
            // The personal organisation is named after its person (what the Header shows) while it keeps that name.
            var personal = c.State.Organization(me.PersonalOrganizationId);
            if (personal.Name == $"{me.GivenName} {me.FamilyName}") personal.Name = $"{r.Person.GivenName} {r.Person.FamilyName}";
            (me.GivenName, me.FamilyName) = (r.Person.GivenName, r.Person.FamilyName);
            (me.PhoneNumber, me.ProfilePictureUrl) = (r.Person.PhoneNumber, r.Person.ProfilePictureUrl);
            c.Publish(new PersonChangedEventV1(me));
            c.Publish(new OrganizationChangedEventV1(personal));
            return new UpdatePersonResponseV1();
        })
        .Register((Call c, RegisterEmailAddressCommandV1 r) =>
        {
            if (r.PersonId != c.Me.PersonId) throw ApiProblem.Forbidden("You can only register addresses for yourself.");
            if (c.State.PersonByEmail(r.EmailAddress) != null)
                throw ApiProblem.Invalid(nameof(r.EmailAddress), $"{r.EmailAddress} is already registered.");
            var token = Guid.NewGuid().ToString("n");
            c.State.VerificationTokens[token] = (r.PersonId, r.EmailAddress);
            Console.WriteLine($"[mail] {r.EmailAddress} registered for {r.PersonId}; not mailed (mail service not rebuilt), " +
                              $"its verification link: {new Uri(c.BaseUri, new VerifyEmailAddressRoute(token).RelativeUri)}");
            return new RegisterEmailAddressResponseV1();
        })
        .Register((Call c, VerifyEmailAddressCommandV1 r) =>
        {
            if (!c.State.VerificationTokens.Remove(r.EmailAddressVerificationToken, out var registered))
                throw ApiProblem.Invalid(nameof(r.EmailAddressVerificationToken), "This verification link is unknown or has already been used.");
            if (c.State.PersonByEmail(registered.Address) != null)
                throw ApiProblem.Invalid(nameof(r.EmailAddressVerificationToken), $"{registered.Address} is already registered.");
            var person = c.State.Person(registered.PersonId);
            var address = new EmailAddressDto(Guid.NewGuid(), registered.Address, person.PersonId, false);
            person.EmailAddresses = [.. person.EmailAddresses, address];
            c.Publish(new PersonVerifiedEmailAddressEventV1(person.PersonId, address));
            return new VerifyEmailAddressResponseV1();
        })
        .Register((Call c, ConvertEmailAddressToSharedMailboxCommandV1 r) =>
        {
            SetShared(c, r.EmailAddressId, true);
            return new ConvertEmailAddressToSharedMailboxResponseV1();
        })
        .Register((Call c, ConvertEmailAddressToIndividualMailboxCommandV1 r) =>
        {
            SetShared(c, r.EmailAddressId, false);
            return new ConvertEmailAddressToIndividualMailboxResponseV1();
        })
        .Register((Call c, UpdateContactPreferencesCommandV1 r) =>
        {
            if (r.ReceiveMarketingEmails is { } receive) c.State.ReceivesMarketingEmails[c.Me.PersonId] = receive;
            Console.WriteLine($"[state] {c.Me.PersonId} receives marketing emails: {r.ReceiveMarketingEmails?.ToString() ?? "unchanged"}");
            return new UpdateContactPreferencesResponseV1();
        })
        .Register((Call c, AcceptMembershipInvitationCommandV1 r) =>
        {
            var (invitation, me) = (MyInvitation(c, r.InvitationId), c.Me);
            var organizationId = invitation.Dto.OrganizationId;
            var membership = c.State.Memberships.FirstOrDefault(m => m.OrganizationId == organizationId && m.PersonId == me.PersonId);
            if (membership == null)
                c.State.Memberships.Add(membership = new OrganizationMembershipDto(Guid.NewGuid(), organizationId, me.PersonId, invitation.Dto.Role));
            else membership.Role = invitation.Dto.Role;
            c.Publish(new InvitationAcceptedEventV1(invitation.Dto.Id, me.PersonId, organizationId));
            c.Publish(new OrganizationMembershipChangedEventV1(membership));
            return new AcceptMembershipInvitationResponseV1();
        })
        .Register((Call c, DeclineMembershipInvitationCommandV1 r) =>
        {
            var invitation = MyInvitation(c, r.InvitationId);
            c.Publish(new InvitationDeclinedEventV1(invitation.Dto.Id, c.Me.PersonId, invitation.Dto.OrganizationId));
            return new DeclineMembershipInvitationResponseV1();
        })
        .Register((Call c, ConsolidateAccountCommandV1 r) =>
        {
            var me = c.Me;
            var other = c.State.PersonByEmail(r.EmailAddress) ?? throw ApiProblem.Invalid(nameof(r.EmailAddress), $"No account has {r.EmailAddress}.");
            if (other.PersonId == me.PersonId) throw ApiProblem.Invalid(nameof(r.EmailAddress), $"{r.EmailAddress} is already this account's.");

            foreach (var address in other.EmailAddresses) address.OwnedBy = me.PersonId;
            me.EmailAddresses = [.. me.EmailAddresses, .. other.EmailAddresses];
            me.PhoneNumber ??= other.PhoneNumber;
            me.ProfilePictureUrl ??= other.ProfilePictureUrl;
            foreach (var signature in c.State.Signatures.Where(s => s.PersonId == other.PersonId).ToList())
            {
                if (c.State.Signatures.Any(s => s.PersonId == me.PersonId && s.Slug == signature.Slug)) signature.Slug += "-2";
                signature.PersonId = me.PersonId;
                c.Publish(new SignatureChangedEventV1(signature));
            }
            foreach (var membership in c.State.Memberships.Where(m => m.PersonId == other.PersonId).ToList())
            {
                var mine = c.State.Memberships.FirstOrDefault(m => m.OrganizationId == membership.OrganizationId && m.PersonId == me.PersonId);
                c.State.Memberships.Remove(membership);
                if (membership.OrganizationId == other.PersonalOrganizationId) continue;
                if (mine == null) c.State.Memberships.Add(mine = new OrganizationMembershipDto(Guid.NewGuid(), membership.OrganizationId, me.PersonId, membership.Role));
                else if (membership.Role < mine.Role) mine.Role = membership.Role; // Administrator is the highest
                c.Publish(new OrganizationMembershipChangedEventV1(mine));
            }
            Remove(c, other);
            c.Publish(new PersonChangedEventV1(me));
            return new ConsolidateAccountResponseV1();
        })
        .Register((Call c, DeletePersonCommandV1 r) =>
        {
            Remove(c, c.Me);
            return new DeletePersonResponseV1();
        });

    private static void SetShared(Call c, Guid emailAddressId, bool shared)
    {
        var me = c.Me;
        var address = me.EmailAddresses.FirstOrDefault(e => e.Id == emailAddressId) ?? throw ApiProblem.NotFound("Email address", emailAddressId);
        if (address.OwnedBy != me.PersonId) throw ApiProblem.Forbidden($"{address.Address} is managed by its organisation.");
        address.IsSharedMailbox = shared;
        c.Publish(new PersonChangedEventV1(me));
    }

    /// <summary>The invitation, if it was sent to one of the caller's addresses; it is answered, so it goes.</summary>
    private static Invitation MyInvitation(Call c, Guid invitationId)
    {
        var invitation = c.State.Invitations.FirstOrDefault(i => i.Dto.Id == invitationId &&
            c.Me.EmailAddresses.Any(e => string.Equals(e.Address, i.EmailAddress, StringComparison.OrdinalIgnoreCase)))
            ?? throw ApiProblem.NotFound("Invitation", invitationId);
        c.State.Invitations.Remove(invitation);
        return invitation;
    }

    /// <summary>The person goes, with their signatures, memberships and personal organisation.</summary>
    private static void Remove(Call c, PersonReadDto person)
    {
        var colleagues = c.State.OrganizationsOf(person.PersonId).SelectMany(o => c.State.MemberIdsOf(o.Id)).Distinct().ToArray();
        c.State.Signatures.RemoveAll(s => s.PersonId == person.PersonId);
        c.State.Memberships.RemoveAll(m => m.PersonId == person.PersonId || m.OrganizationId == person.PersonalOrganizationId);
        c.State.Organizations.RemoveAll(o => o.Id == person.PersonalOrganizationId);
        c.State.People.Remove(person);
        c.Publish(new OrganizationDeletedEventV1(person.PersonalOrganizationId), person.PersonId);
        c.Publish(new PersonDeletedEventV1(person.PersonId), colleagues);
        Console.WriteLine($"[state] person {person.PersonId} removed");
    }
}
