// Stand-in of NorreVio's back end: organisations (create, update, delete, leave, terms, field defaults),
// their domain names, members and invitations, the organisation template and bulk signature updates.
// An address on a claimed domain is owned by the organisation (its OwnedBy); DNS is not checked.
using System.Text.RegularExpressions;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.DomainNames;
using NorreVio.Api.Contracts.Organizations.FieldDefaults;
using NorreVio.Api.Contracts.Organizations.Invitations;
using NorreVio.Api.Contracts.Organizations.Members;
using NorreVio.Api.Contracts.Organizations.Signatures;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Organizations.TermsOfService;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Common.Routes.Api.Signature;

namespace NorreVio.Server;

public static class OrganizationHandlers
{
    private static readonly Regex _domain = new(@"^(?=.{1,253}$)([a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?\.)+[a-z]{2,63}$");

    public static void Register(Handlers h) => h
        .Register((Call c, CreateOrganizationCommandV1 r) =>
        {
            Template(c, Guid.Empty, r.DefaultTemplateId);
            var me = c.Me;
            var organization = c.State.NewOrganization(Guid.NewGuid(), r.Organization.Name.Trim(), me.PersonId,
                me.EmailAddresses[0].Address, c.Now);
            (organization.LogoUrl, organization.Location, organization.DefaultTemplateId) =
                (r.Organization.LogoUrl, r.Organization.Location, r.DefaultTemplateId);
            c.State.Organizations.Add(organization);
            var membership = new OrganizationMembershipDto(Guid.NewGuid(), organization.Id, me.PersonId, OrganizationMembershipRole.Administrator);
            c.State.Memberships.Add(membership);
            c.Publish(new OrganizationCreatedEventV1(organization));
            c.Publish(new OrganizationMembershipChangedEventV1(membership));
            return new CreateOrganizationResponseV1(organization.Id);
        })
        .Register((Call c, UpdateOrganizationCommandV1 r) =>
        {
            var organization = Admin(c, r.OrganizationId);
            var u = r.Organization;
            if (!c.State.Memberships.Any(m => m.OrganizationId == organization.Id && m.PersonId == u.BillingContactId
                                              && m.Role == OrganizationMembershipRole.Administrator))
                throw ApiProblem.Invalid(nameof(u.BillingContactId), "The billing contact must be an administrator of the organisation.");
            (organization.Name, organization.BillingContactId, organization.LogoUrl, organization.Location) =
                (u.Name.Trim(), u.BillingContactId, u.LogoUrl, u.Location);
            c.Publish(new OrganizationChangedEventV1(organization));
            return new UpdateOrganizationResponseV1();
        })
        .Register((Call c, DeleteOrganizationCommandV1 r) =>
        {
            var organization = Admin(c, r.OrganizationId);
            if (organization.IsPersonal) throw ApiProblem.Invalid(nameof(r.OrganizationId), "A personal organisation can't be deleted.");
            c.Publish(new OrganizationDeletedEventV1(organization.Id));
            foreach (var domain in organization.DomainNames) Release(c, organization.Id, domain.DnsDomain);
            c.State.Organizations.Remove(organization);
            c.State.Memberships.RemoveAll(m => m.OrganizationId == organization.Id);
            c.State.Invitations.RemoveAll(i => i.Dto.OrganizationId == organization.Id);
            return new DeleteOrganizationResponseV1();
        })
        .Register((Call c, LeaveOrganizationCommandV1 r) =>
        {
            var membership = c.RequireMember(r.OrganizationId);
            if (c.State.Organization(r.OrganizationId).IsPersonal)
                throw ApiProblem.Invalid(nameof(r.OrganizationId), "You can't leave your personal organisation.");
            if (membership.Role == OrganizationMembershipRole.Administrator && AdministratorCount(c, r.OrganizationId) == 1)
                throw ApiProblem.Invalid(nameof(r.OrganizationId), "You are its only administrator: make someone else an administrator first.");
            // Leaving disables the membership, so an administrator can re-add the person by changing its role.
            membership.Role = OrganizationMembershipRole.Disabled;
            c.Publish(new OrganizationMembershipChangedEventV1(membership));
            return new LeaveOrganizationResponseV1();
        })
        .Register((Call c, AcceptOrganizationTermsOfServiceCommandV1 r) =>
        {
            var organization = Admin(c, r.OrganizationId);
            (organization.AcceptedTermsAt, organization.AcceptedByPersonId) = (c.Now, c.Me.PersonId);
            c.Publish(new OrganizationChangedEventV1(organization));
            return new AcceptOrganizationTermsOfServiceResponseV1();
        })
        .Register((Call c, UpdateOrganizationFieldDefaultsCommandV1 r) =>
        {
            var organization = Admin(c, r.OrganizationId);
            organization.FieldDefaults = r.FieldDefaults;
            c.Publish(new OrganizationFieldDefaultsChangedEventV1(organization.Id));
            c.Publish(new OrganizationChangedEventV1(organization));
            return new UpdateOrganizationFieldDefaultsResponseV1();
        })
        .Register((Call c, FetchDomainNamesRequestV1 r) =>
        {
            c.RequireMember(r.OrganizationId);
            return new FetchDomainNamesResponseV1(c.State.Organization(r.OrganizationId).DomainNames);
        })
        .Register((Call c, ClaimDomainNameCommandV1 r) =>
        {
            var organization = Admin(c, r.OrganizationId);
            var dnsDomain = r.DnsDomain.Trim().TrimEnd('.').ToLowerInvariant();
            if (!_domain.IsMatch(dnsDomain))
                throw ApiProblem.Invalid(nameof(r.DnsDomain), $"'{r.DnsDomain}' is not a domain name, such as example.com.");
            if (c.State.Organizations.Any(o => o.DomainNames.Any(d => d.DnsDomain == dnsDomain)))
                throw ApiProblem.Invalid(nameof(r.DnsDomain), $"{dnsDomain} has already been claimed.");
            var domainName = new DomainNameDto(Guid.NewGuid(), dnsDomain);
            organization.DomainNames = [.. organization.DomainNames, domainName];
            // Everyone with an address on the domain joins as a member, and the organisation manages the address.
            foreach (var person in OnDomain(c, dnsDomain))
            {
                foreach (var address in person.EmailAddresses.Where(e => IsOn(e, dnsDomain))) address.OwnedBy = organization.Id;
                if (c.State.Memberships.All(m => m.OrganizationId != organization.Id || m.PersonId != person.PersonId))
                {
                    var membership = new OrganizationMembershipDto(Guid.NewGuid(), organization.Id, person.PersonId, OrganizationMembershipRole.Member);
                    c.State.Memberships.Add(membership);
                    c.Publish(new OrganizationMembershipChangedEventV1(membership));
                }
                c.Publish(new PersonChangedEventV1(person));
            }
            c.Publish(new OrganizationClaimedDomainNameEventV1(organization.Id, domainName));
            c.Publish(new OrganizationChangedEventV1(organization));
            return new ClaimDomainNameResponseV1(domainName.Id);
        })
        .Register((Call c, DeleteDomainNameCommandV1 r) =>
        {
            var organization = Admin(c, r.OrganizationId);
            var domainName = organization.DomainNames.FirstOrDefault(d => d.Id == r.DomainNameId)
                             ?? throw ApiProblem.NotFound("Domain name", r.DomainNameId);
            organization.DomainNames = organization.DomainNames.Where(d => d != domainName).ToArray();
            Release(c, organization.Id, domainName.DnsDomain);
            c.Publish(new OrganizationChangedEventV1(organization));
            return new DeleteDomainNameResponseV1();
        })
        .Register((Call c, ChangeMemberRoleCommandV1 r) =>
        {
            Admin(c, r.OrganizationId);
            var membership = c.State.Memberships.FirstOrDefault(m => m.OrganizationId == r.OrganizationId && m.PersonId == r.PersonId)
                             ?? throw ApiProblem.NotFound("Member", r.PersonId);
            if (membership.Role == OrganizationMembershipRole.Administrator && r.Role != membership.Role && AdministratorCount(c, r.OrganizationId) == 1)
                throw ApiProblem.Invalid(nameof(r.Role), "An organisation needs at least one administrator.");
            membership.Role = r.Role;
            c.Publish(new OrganizationMembershipChangedEventV1(membership));
            return new ChangeMemberRoleResponseV1();
        })
        .Register((Call c, InviteMemberCommandV1 r) =>
        {
            var organization = Admin(c, r.OrganizationId);
            var address = r.EmailAddress.Trim();
            var invitee = c.State.PersonByEmail(address);
            if (invitee != null && c.State.Memberships.Any(m => m.OrganizationId == organization.Id && m.PersonId == invitee.PersonId
                                                                && m.Role != OrganizationMembershipRole.Disabled))
                throw ApiProblem.Invalid(nameof(r.EmailAddress), $"{address} is already a member of {organization.Name}.");
            if (c.State.Invitations.Any(i => i.Dto.OrganizationId == organization.Id && string.Equals(i.EmailAddress, address, StringComparison.OrdinalIgnoreCase)))
                throw ApiProblem.Invalid(nameof(r.EmailAddress), $"{address} has already been invited to {organization.Name}.");
            var me = c.Me;
            var invitation = new InvitationReadDto(Guid.NewGuid(), organization.Id, organization.Name, r.Role, $"{me.GivenName} {me.FamilyName}");
            c.State.Invitations.Add(new Invitation(invitation, address));
            c.Publish(new InvitationIssuedEventV1(invitation), invitee is null ? [] : [invitee.PersonId]);
            return new InviteMemberResponseV1(invitation.Id);
        })
        .Register((Call c, ApplyTemplateToAllSignaturesCommandV1 r) =>
        {
            var organization = Admin(c, r.OrganizationId);
            Template(c, organization.Id, r.TemplateId);
            organization.DefaultTemplateId = r.TemplateId;
            foreach (var signature in SignaturesOf(c, organization.Id))
            {
                signature.TemplateId = r.TemplateId;
                c.Publish(new SignatureChangedEventV1(signature));
            }
            c.Publish(new OrganizationChangedEventV1(organization));
            return new ApplyTemplateToAllSignaturesResponseV1();
        })
        .Register((Call c, BulkSignaturesForOrganizationRequestV1 r) =>
        {
            Admin(c, r.OrganizationId);
            return new BulkSignaturesForOrganizationResponseV1(SignaturesOf(c, r.OrganizationId).Select(s =>
            {
                var blob = new SignatureBlobDto(s.Fields.GetValueOrDefault("EmployeeId"), AddressOf(c, s).Address, s.Slug, s.Name, s.Description, s.TemplateId);
                foreach (var (key, value) in s.Fields) blob.TryAdd(key, value);
                return blob;
            }).ToArray());
        })
        .Register((Call c, BulkUpdateSignaturesForOrganizationCommandV1 r) =>
        {
            var organization = Admin(c, r.OrganizationId);
            // Everything is checked before anything changes.
            var rows = r.Signatures.Select((blob, i) =>
            {
                var person = c.State.PersonByEmail(blob.SignatureEmailAddress);
                var address = person?.EmailAddresses.First(e => string.Equals(e.Address, blob.SignatureEmailAddress, StringComparison.OrdinalIgnoreCase));
                if (person is null || address!.OwnedBy != organization.Id)
                    throw ApiProblem.Invalid($"Signatures[{i}].SignatureEmailAddress", $"Row {i + 1}: {blob.SignatureEmailAddress} is not an address of {organization.Name}.");
                Template(c, organization.Id, blob.SignatureTemplateId);
                return (blob, person, address);
            }).ToArray();
            foreach (var (blob, person, address) in rows)
            {
                var fields = blob.Where(kv => !kv.Key.StartsWith("Signature")).ToDictionary(kv => kv.Key, kv => kv.Value);
                var signature = c.State.Signatures.FirstOrDefault(s => s.PersonId == person.PersonId && s.Slug == blob.SignatureSlug);
                if (signature is null)
                {
                    var id = Guid.NewGuid();
                    signature = new SignatureReadDto(id, person.PersonId, blob.SignatureSlug, blob.SignatureName, blob.SignatureDescription,
                        address.Id, blob.SignatureTemplateId, fields, new Uri(c.BaseUri, new ImageRoute(person.PersonId, id).RelativeUri),
                        new Uri(c.BaseUri, new PageRoute(person.PersonId, id).RelativeUri));
                    c.State.Signatures.Add(signature);
                    c.Publish(new SignatureCreatedEventV1(signature));
                    continue;
                }
                (signature.Name, signature.Description, signature.EmailAddressId, signature.TemplateId, signature.Fields) =
                    (blob.SignatureName, blob.SignatureDescription, address.Id, blob.SignatureTemplateId, fields);
                c.Publish(new SignatureChangedEventV1(signature));
            }
            return new UpdateSignaturesResponseV1();
        });

    /// <summary>The organisation, the caller being one of its administrators.</summary>
    private static OrganizationReadDto Admin(Call c, Guid organizationId)
    {
        if (c.RequireMember(organizationId).Role != OrganizationMembershipRole.Administrator)
            throw ApiProblem.Forbidden($"Only an administrator of organisation {organizationId} may do that.");
        return c.State.Organization(organizationId);
    }

    private static int AdministratorCount(Call c, Guid organizationId) =>
        c.State.Memberships.Count(m => m.OrganizationId == organizationId && m.Role == OrganizationMembershipRole.Administrator);

    /// <summary>A stock template, or one of the organisation's own.</summary>
    private static void Template(Call c, Guid organizationId, Guid templateId)
    {
        if (c.State.StockTemplates.All(t => t.Id != templateId) &&
            c.State.CustomTemplates.All(t => t.Id != templateId || t.OwnerId != organizationId))
            throw ApiProblem.NotFound("Template", templateId);
    }

    private static bool IsOn(EmailAddressDto address, string dnsDomain) =>
        address.Address.EndsWith("@" + dnsDomain, StringComparison.OrdinalIgnoreCase);

    private static IEnumerable<PersonReadDto> OnDomain(Call c, string dnsDomain) =>
        c.State.People.Where(p => p.EmailAddresses.Any(e => IsOn(e, dnsDomain))).ToArray();

    /// <summary>The organisation's addresses on the domain go back to the people who own them.</summary>
    private static void Release(Call c, Guid organizationId, string dnsDomain)
    {
        foreach (var person in OnDomain(c, dnsDomain))
        {
            foreach (var address in person.EmailAddresses.Where(e => IsOn(e, dnsDomain) && e.OwnedBy == organizationId))
                address.OwnedBy = person.PersonId;
            c.Publish(new PersonChangedEventV1(person));
        }
    }

    private static EmailAddressDto AddressOf(Call c, SignatureReadDto s) =>
        c.State.Person(s.PersonId).EmailAddresses.First(e => e.Id == s.EmailAddressId);

    /// <summary>The signatures on the organisation's addresses.</summary>
    private static IEnumerable<SignatureReadDto> SignaturesOf(Call c, Guid organizationId) =>
        c.State.Signatures.Where(s => c.State.People.FirstOrDefault(p => p.PersonId == s.PersonId)?.EmailAddresses
            .Any(e => e.Id == s.EmailAddressId && e.OwnedBy == organizationId) == true).ToArray();
}
