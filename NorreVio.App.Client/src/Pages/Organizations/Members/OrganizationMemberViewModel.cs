/*
 * Holds the data shown for one organization member: identity, names, role, and the email addresses
 * and signatures attached to that member. Every value is passed to the constructor and never
 * reassigned.
 */
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Signatures;

namespace NorreVio.App.Client.Pages.Organizations.Members;

public class OrganizationMemberViewModel
{
    public OrganizationMemberViewModel(
        Guid personId,
        string givenName,
        string familyName,
        EmailAddressDto[] emailAddresses,
        SignatureReadDto[] signatures,
        OrganizationMembershipRole role)
    {
        PersonId = personId;
        GivenName = givenName;
        FamilyName = familyName;
        EmailAddresses = emailAddresses;
        Signatures = signatures;
        Role = role;
    }

    public Guid PersonId { get; }
    public string GivenName { get; }
    public string FamilyName { get; }
    /// <summary>
    /// As built by List, these are only the addresses owned by the organization, sorted by address.
    /// Signatures are those on those addresses, sorted by name.
    /// </summary>
    public EmailAddressDto[] EmailAddresses { get; }
    public SignatureReadDto[] Signatures { get; }
    public OrganizationMembershipRole Role { get; }
}
