// Stand-in for the vCardLib package, which no registry here serves: only the members NorreVio's
// code calls. The vCard text comes from the served FolkerKinzel.VCards package.
using FolkerKinzel.VCards;
using FolkerKinzel.VCards.Enums;

namespace vCardLib.Models;

/// <summary>
/// Holds the name parts, organisation, title, phones, emails and photo links that ToString writes
/// out; null fields are left out, and photo links that are not absolute URIs are dropped.
/// </summary>
public class vCard
{
    public string? GivenName { get; set; }
    public string? FamilyName { get; set; }
    public string? Prefix { get; set; }
    public string? Suffix { get; set; }
    public string? Organization { get; set; }
    public string? Title { get; set; }
    public List<PhoneNumber> PhoneNumbers { get; set; } = new();
    public List<EmailAddress> EmailAddresses { get; set; } = new();
    public List<Photo> Pictures { get; set; } = new();

    /// <summary>
    /// The vCard 3.0 text of this card.
    /// </summary>
    public override string ToString()
    {
        var name = NameBuilder.Create();
        if (FamilyName != null) name.AddSurname(FamilyName);
        if (GivenName != null) name.AddGiven(GivenName);
        if (Prefix != null) name.AddPrefix(Prefix);
        if (Suffix != null) name.AddSuffix(Suffix);

        var builder = VCardBuilder.Create(false, false).NameViews.Add(name.Build());
        foreach (var phone in PhoneNumbers) builder.Phones.Add(phone.Number);
        foreach (var email in EmailAddresses) builder.EMails.Add(email.Email);
        if (Organization != null) builder.Organizations.Add(Organization);
        if (Title != null) builder.Titles.Add(Title);
        foreach (var picture in Pictures)
            if (Uri.TryCreate(picture.PhotoURL, UriKind.Absolute, out var uri)) builder.Photos.AddUri(uri);

        return Vcf.AsString(new[] { builder.VCard }, VCdVersion.V3_0);
    }
}

public class PhoneNumber
{
    public string? Number { get; set; }
}

public class EmailAddress
{
    public string? Email { get; set; }
}

public class Photo
{
    public string? PhotoURL { get; set; }
}
