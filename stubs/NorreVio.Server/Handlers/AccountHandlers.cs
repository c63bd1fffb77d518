// Stand-in of NorreVio's back end: signing in, the signed-in person, their terms and the reads the
// client's state stores make when someone signs in.
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Authentication;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Members;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Invitations;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Person.TermsOfService;
using NorreVio.Api.Contracts.Plans;
using NorreVio.Api.Contracts.Templates;

namespace NorreVio.Server;

public static class AccountHandlers
{
    public static void Register(Handlers h) => h
        // The stand-in takes any password: the address alone finds or signs up the person.
        .Register((Call c, SignInRequestV1 r) => c.IssueTokens(c.State.FindOrCreatePerson(r.EmailAddress, c.Now)))
        .Register((Call c, RefreshTokensRequestV1 r) => c.IssueTokens(c.State.Person(
            c.Tokens.Redeem(r.RefreshToken) ?? throw ApiProblem.Unauthorized("The refresh token is not valid."))))
        .Register((Call c, AppVersionRequestV1 r) => new AppVersionResponseV1(AppVersion.Client))
        .Register((Call c, FetchPersonRequestV1 r) => new FetchPersonResponseV1(c.Me))
        .Register((Call c, FetchPeopleRequestV1 r) =>
            new FetchPeopleResponseV1(c.State.People.Where(p => r.PersonIds.Contains(p.PersonId)).ToArray()))
        .Register((Call c, AcceptTermsOfServiceCommandV1 r) =>
        {
            var me = c.Me;
            me.AcceptedTermsAt = c.Now;
            c.Publish(new PersonChangedEventV1(me));
            return new AcceptTermsOfServiceResponseV1();
        })
        .Register((Call c, FetchOrganizationsRequestV1 r) =>
            new FetchOrganizationsResponseV1(c.State.OrganizationsOf(c.Me.PersonId).ToArray()))
        .Register((Call c, FetchOrganizationRequestV1 r) =>
            new FetchOrganizationResponseV1(c.State.Organization(r.OrganizationId)))
        .Register((Call c, FetchOrganizationMembershipsRequestV1 r) =>
        {
            c.RequireMember(r.OrganizationId);
            return new FetchOrganizationMembershipsResponseV1(
                c.State.Memberships.Where(m => m.OrganizationId == r.OrganizationId).ToArray());
        })
        .Register((Call c, MembershipsRequestV1 r) =>
            new MembershipsResponseV1(c.State.Memberships.Where(m => m.PersonId == c.Me.PersonId).ToArray()))
        .Register((Call c, PendingInvitationsRequestV1 r) =>
        {
            var addresses = c.Me.EmailAddresses.Select(e => e.Address).ToHashSet(StringComparer.OrdinalIgnoreCase);
            return new PendingInvitationsResponseV1(
                c.State.Invitations.Where(i => addresses.Contains(i.EmailAddress)).Select(i => i.Dto).ToArray());
        })
        .Register((Call c, FetchSignaturesRequestV1 r) =>
            new FetchSignaturesResponseV1(c.State.Signatures.Where(s => s.PersonId == r.PersonId).ToArray()))
        .Register((Call c, FetchStockTemplatesRequestV1 r) =>
            new FetchStockTemplatesResponseV1(c.State.StockTemplates.ToArray(), TemplateAvailabilitySettings.Off()))
        .Register((Call c, FetchCustomTemplatesForCustomerRequestV1 r) =>
        {
            c.RequireMember(r.OrganizationId);
            return new FetchCustomTemplatesForCustomerResponseV1(
                c.State.CustomTemplates.Where(t => t.OwnerId == r.OrganizationId).ToArray());
        })
        .Register((Call c, FetchPlansRequestV1 r) => new FetchPlansResponseV1(c.State.Plans.ToArray()));
}
