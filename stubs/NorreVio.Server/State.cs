// Stand-in of NorreVio's back end: its state, held in memory for the run, and the seed data the
// back end owns (stock templates and plans). Handlers read and change it under State.Lock.
using NodaTime;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Invitations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Plans;
using NorreVio.Api.Contracts.Templates;

namespace NorreVio.Server;

/// <summary>An invitation with the address it was sent to, which its read shape leaves out.</summary>
public sealed record Invitation(InvitationReadDto Dto, string EmailAddress);

public sealed class State
{
    public object Lock { get; } = new();

    public List<PersonReadDto> People { get; } = [];
    public List<OrganizationReadDto> Organizations { get; } = [];
    public List<OrganizationMembershipDto> Memberships { get; } = [];
    public List<SignatureReadDto> Signatures { get; } = [];
    public List<CustomTemplateDto> CustomTemplates { get; } = [];
    public List<Invitation> Invitations { get; } = [];
    public Dictionary<Guid, bool> ReceivesMarketingEmails { get; } = [];
    /// <summary>The registered addresses awaiting verification, by the token of the link mailed for each.</summary>
    public Dictionary<string, (Guid PersonId, string Address)> VerificationTokens { get; } = [];
    public List<StockTemplateDto> StockTemplates { get; } = Seed.StockTemplates();
    public List<PlanDto> Plans { get; } = Seed.Plans();
    /// <summary>The names of the discounts applied to each organisation.</summary>
    public Dictionary<Guid, List<string>> AppliedDiscounts { get; } = [];

    public PersonReadDto Person(Guid id) =>
        People.FirstOrDefault(p => p.PersonId == id) ?? throw ApiProblem.NotFound("Person", id);

    public OrganizationReadDto Organization(Guid id) =>
        Organizations.FirstOrDefault(o => o.Id == id) ?? throw ApiProblem.NotFound("Organisation", id);

    public PersonReadDto? PersonByEmail(string address) => People.FirstOrDefault(p =>
        p.EmailAddresses.Any(e => string.Equals(e.Address, address, StringComparison.OrdinalIgnoreCase)));

    public IEnumerable<Guid> MemberIdsOf(Guid organizationId) =>
        Memberships.Where(m => m.OrganizationId == organizationId).Select(m => m.PersonId);

    public IEnumerable<OrganizationReadDto> OrganizationsOf(Guid personId) =>
        Memberships.Where(m => m.PersonId == personId)
            .Select(m => Organizations.FirstOrDefault(o => o.Id == m.OrganizationId))
            .OfType<OrganizationReadDto>();

    /// <summary>
    /// The person with this address; a new address signs up a person (not yet having accepted the
    /// terms) with a personal organisation on the free plan, of which they are the Administrator.
    /// </summary>
    public PersonReadDto FindOrCreatePerson(string address, Instant now)
    {
        address = address.Trim();
        if (PersonByEmail(address) is { } known) return known;

        var (givenName, familyName) = NamesFrom(address);
        var personId = Guid.NewGuid();
        var person = new PersonReadDto(personId, givenName, familyName,
            [new EmailAddressDto(Guid.NewGuid(), address, personId, false)], Guid.NewGuid());
        var organization = NewOrganization(person.PersonalOrganizationId, $"{givenName} {familyName}", personId, address, now);
        organization.IsPersonal = true;

        People.Add(person);
        Organizations.Add(organization);
        Memberships.Add(new OrganizationMembershipDto(Guid.NewGuid(), organization.Id, personId, OrganizationMembershipRole.Administrator));
        Console.WriteLine($"[state] new person {personId} <{address}>, personal organisation {organization.Id}");
        return person;
    }

    public OrganizationReadDto NewOrganization(Guid id, string name, Guid billingContactId, string emailAddress, Instant now)
    {
        var organization = Dto.New<OrganizationReadDto>();
        organization.Id = id;
        organization.Name = name;
        organization.BillingContactId = billingContactId;
        organization.EmailAddress = emailAddress;
        organization.DefaultTemplateId = StockTemplates[0].Id;
        organization.ActiveSubscriptions = [new SubscriptionDto(WellKnownPlans.FreePlanId, now.ToDateTimeOffset())];
        return organization;
    }

    /// <summary>"jane.citizen@example.com" gives Jane Citizen; "jane@example.com" gives Jane Example.</summary>
    private static (string, string) NamesFrom(string address)
    {
        static string Capitalised(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s[1..];
        var at = address.IndexOf('@');
        var parts = address[..Math.Max(at, 0)].Split(['.', '_', '-', '+'], StringSplitOptions.RemoveEmptyEntries);
        var domain = address[(at + 1)..].Split('.')[0];
        var given = parts.Length > 0 ? Capitalised(parts[0]) : "Someone";
        var family = parts.Length > 1 ? string.Join(" ", parts[1..].Select(Capitalised)) : Capitalised(domain);
        return (given, family.Length > 0 ? family : "Person");
    }
}

public static class Dto
{
    /// <summary>Builds a contract type through its protected parameterless constructor.</summary>
    public static T New<T>() => (T)Activator.CreateInstance(typeof(T), nonPublic: true)!;
}

public static class Seed
{
    public static readonly Guid TeamPlanId = Guid.Parse("3e3a1a51-2f6e-4f9f-9b1a-f3ee00000002");

    /// <summary>The promotion codes billing knows, each with the name of its discount.</summary>
    public static readonly Dictionary<string, string> DiscountCodes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["WELCOME10"] = "Welcome: 10% off for 3 months",
    };

    public static List<StockTemplateDto> StockTemplates()
    {
        var now = SystemClock.Instance.GetCurrentInstant();
        const string contact =
            "<a href=\"mailto:{{ EmailAddress }}\">{{ EmailAddress }}</a> · {{ PhoneNumber }}";
        return
        [
            new StockTemplateDto(Guid.Parse("5a7c0000-0000-4000-8000-000000000001"), "Classic",
                "Name, position and organisation over your contact details.",
                "<table cellpadding=\"0\" cellspacing=\"0\" style=\"font-family:Arial,sans-serif;font-size:13px;color:#333\"><tr><td>" +
                "<strong style=\"font-size:15px\">{{ GivenName }} {{ FamilyName }}</strong><br>" +
                "{{ PositionTitle }}, {{ Organization }}<br>" + contact +
                "</td></tr></table>"),
            new StockTemplateDto(Guid.Parse("5a7c0000-0000-4000-8000-000000000002"), "Compact",
                "Everything on one line.",
                "<p style=\"font-family:Arial,sans-serif;font-size:12px;color:#555;margin:0\">" +
                "<strong>{{ GivenName }} {{ FamilyName }}</strong> | {{ PositionTitle }} | " + contact + "</p>"),
            new StockTemplateDto(Guid.Parse("5a7c0000-0000-4000-8000-000000000003"), "Bold",
                "A coloured bar beside your name, department and location.",
                "<table cellpadding=\"0\" cellspacing=\"0\" style=\"font-family:Georgia,serif;font-size:13px\"><tr>" +
                "<td style=\"border-left:4px solid #2a6ebb;padding-left:10px\">" +
                "<span style=\"font-size:17px;color:#2a6ebb\">{{ GivenName }} {{ FamilyName }}</span><br>" +
                "{{ PositionTitle }} · {{ Department }}<br>" + contact +
                "<br>{{ Location }}</td></tr></table>"),
            new StockTemplateDto(Guid.Parse("5a7c0000-0000-4000-8000-000000000004"), "Summer",
                "A seasonal template, coming soon.",
                "<p style=\"font-family:Arial,sans-serif;font-size:13px;color:#c0581a\">☀ {{ GivenName }} {{ FamilyName }}<br>" +
                "{{ PositionTitle }}<br>" + contact + "</p>",
                notBefore: now + Duration.FromDays(10), notAfter: now + Duration.FromDays(100)),
        ];
    }

    public static List<PlanDto> Plans() =>
    [
        new PlanDto(WellKnownPlans.FreePlanId, "Free", "One person, the stock templates and one template of your own.",
            new FlatRateBillingSchemeDto(Currency.AUD, 0), true, 1, 0, 1),
        new PlanDto(TeamPlanId, "Team", "Up to 50 people, 5 domain names and 20 templates of your own.",
            new TieredBillingSchemeDto(Currency.AUD, [new TierDto(5, 1500, null), new TierDto(null, null, 300)]), true, 50, 5, 20),
    ];
}
