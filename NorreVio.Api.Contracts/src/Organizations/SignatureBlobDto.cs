/*
 * Represents one signature as a string-to-string dictionary, so a template can hold any fields and
 * not only those exposed as properties. Each typed property is a view over one dictionary entry,
 * keyed by the property's own name: reads go through WrappedGet, which converts the stored string
 * back to the property type, and writes go through WrappedSet, which removes the entry for a
 * default value and stores the value's text otherwise. An absent key therefore reads as null or
 * Guid.Empty. Clone copies every entry, including keys that no property exposes.
 */
using System.ComponentModel;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations;

/// <summary>
/// Inheriting Dictionary means callers can add or read keys directly through the indexer, and those
/// entries live beside the property-backed ones.
/// </summary>
public class SignatureBlobDto : Dictionary<string, string>, ICloneable
{
    protected SignatureBlobDto()
    {
    }

    /// <summary>
    /// The email address, slug, name and description must be non-null, while employeeId may be
    /// null; signatureTemplateId is not checked here, and Guid.Empty simply leaves its entry
    /// absent.
    /// </summary>
    public SignatureBlobDto(
        string? employeeId,
        string signatureEmailAddress,
        string signatureSlug,
        string signatureName,
        string signatureDescription,
        Guid signatureTemplateId)
    {
        if (signatureEmailAddress == null)
        {
            throw new ArgumentNullException(
                nameof(signatureEmailAddress),
                "[NullGuard] signatureEmailAddress is null.");
        }

        if (signatureSlug == null)
        {
            throw new ArgumentNullException(nameof(signatureSlug), "[NullGuard] signatureSlug is null.");
        }

        if (signatureName == null)
        {
            throw new ArgumentNullException(nameof(signatureName), "[NullGuard] signatureName is null.");
        }

        if (signatureDescription == null)
        {
            throw new ArgumentNullException(nameof(signatureDescription), "[NullGuard] signatureDescription is null.");
        }

        // Each assignment goes through WrappedSet, so a null employeeId adds no EmployeeId entry
        // at all.
        EmployeeId = employeeId;
        SignatureEmailAddress = signatureEmailAddress;
        SignatureSlug = signatureSlug;
        SignatureName = signatureName;
        SignatureDescription = signatureDescription;
        SignatureTemplateId = signatureTemplateId;

        // Setting these to null calls WrappedSet with the default value, which removes the key; on
        // a fresh instance that leaves the four entries absent, so GivenName, FamilyName and
        // PhoneNumber read back as null despite their non-null types.
        this.GivenName = null!;
        this.FamilyName = null!;
        this.PhoneNumber = null!;
        this.PositionTitle = null!;

        // ToArray snapshots the matching entries first, because removing keys while enumerating
        // the same dictionary would throw an InvalidOperationException.
        foreach (var kvp in this.Where(kvp => kvp.Value == null).ToArray())
        {
            this.Remove(kvp.Key);
        }
    }

    [Optional]
    [Description("The EmployeeId of the person within the given organisation. This can be anything you like, as long " +
                 "as it's consistent within an upload. The recommended value is either their employee number, but an " +
                 "Active Directory SID or G-Suite user identifier will work just as well.")]
    public string? EmployeeId
    {
        // Returns null when no EmployeeId key is present.
        get => WrappedGet<string>(nameof(EmployeeId));
        set => WrappedSet(nameof(EmployeeId), value);
    }

    [Required]
    [Description("The email address for this signature. This field both 1) associates the signature with the person " +
                 "who owns it and 2) is the value displayed.")]
    [EmailAddress]
    public string SignatureEmailAddress
    {
        // The null-forgiving operator only silences the compiler; the getter still returns null
        // when the key is absent, for example after the protected constructor.
        get => WrappedGet<string>(nameof(SignatureEmailAddress))!;
        set => WrappedSet(nameof(SignatureEmailAddress), value);
    }

    [Required]
    [Description("This is the unique identifier of this signature. It cannot be changed. Providing a different slug " +
                 "during a bulk update will result in the creation of a new signature.")]
    public string SignatureSlug
    {
        get => WrappedGet<string>(nameof(SignatureSlug))!;
        set => WrappedSet(nameof(SignatureSlug), value);
    }

    [Required]
    [Description("A short, descriptive name for this signature. E.g. 'Work - Example Pty. Ltd. Founder'.")]
    public string SignatureName
    {
        get => WrappedGet<string>(nameof(SignatureName))!;
        set => WrappedSet(nameof(SignatureName), value);
    }

    [Required]
    [Description("A longer description for this signature. E.g. 'Use this for all my correspondence on behalf of " +
                 "Example Pty. Ltd.'.")]
    public string SignatureDescription
    {
        get => WrappedGet<string>(nameof(SignatureDescription))!;
        set => WrappedSet(nameof(SignatureDescription), value);
    }

    [Required]
    [NotDefault]
    [Description("Identifies the template upon which this signature is based. This can be changed at any time to " +
                 "alter the visual appearance of the signature.")]
    public Guid SignatureTemplateId
    {
        // With no entry the getter returns Guid.Empty, and setting Guid.Empty removes the entry,
        // so both directions agree; a present entry is parsed with the Guid type converter.
        get => WrappedGet<Guid>(nameof(SignatureTemplateId));
        set => WrappedSet(nameof(SignatureTemplateId), value);
    }

    [Required]
    [Description("This is a commonly-used field which appears in most stock and default templates.")]
    public string GivenName
    {
        // Declared non-null, but the public constructor clears this entry, so it reads null until
        // it is set.
        get => WrappedGet<string>(nameof(GivenName))!;
        set => WrappedSet(nameof(GivenName), value);
    }

    [Required]
    [Description("This is a commonly-used field which appears in most stock and default templates.")]
    public string FamilyName
    {
        get => WrappedGet<string>(nameof(FamilyName))!;
        set => WrappedSet(nameof(FamilyName), value);
    }

    [Required]
    [Description("This is a commonly-used field which appears in most stock and default templates.")]
    public string PhoneNumber
    {
        get => WrappedGet<string>(nameof(PhoneNumber))!;
        set => WrappedSet(nameof(PhoneNumber), value);
    }

    [Optional]
    [Description("This is a commonly-used field which appears in most stock and default templates.")]
    public string? PositionTitle
    {
        // The getter is typed like the other string properties and yields null when the key is
        // absent.
        get => WrappedGet<string>(nameof(PositionTitle))!;
        set => WrappedSet(nameof(PositionTitle), value);
    }

    [Optional]
    [Description("This is a commonly-used field which appears in most stock and default templates.")]
    public string? Location
    {
        get => WrappedGet<string>(nameof(Location))!;
        set => WrappedSet(nameof(Location), value);
    }

    [Optional]
    [Description("This is a commonly-used field which appears in most stock and default templates.")]
    public string? ProfilePictureUrl
    {
        get => WrappedGet<string>(nameof(ProfilePictureUrl));
        set => WrappedSet(nameof(ProfilePictureUrl), value);
    }

    /// <summary>
    /// Builds the copy through the protected constructor and then copies entries one by one, so the
    /// copy gets its own dictionary while the string values are shared.
    /// </summary>
    public object Clone()
    {
        var clone = new SignatureBlobDto();
        foreach (var kvp in this)
        {
            clone[kvp.Key] = kvp.Value;
        }

        return clone ?? throw new InvalidOperationException(
            "[NullGuard] Return value of method 'System.Object NorreVio.Api.Contracts.Organizations.SignatureBlobDto::Clone()' is null.");
    }

    /// <summary>
    /// A missing key yields default(T), which is null for string and Guid.Empty for Guid; a present
    /// value is converted from its invariant-culture text, so a Guid entry whose text cannot be
    /// parsed makes the getter throw.
    /// </summary>
    private T? WrappedGet<T>(string key)
    {
        if (!this.TryGetValue(key, out var stringValue))
        {
            return default;
        }

        // For string the converter hands the stored text back unchanged; for Guid it parses the
        // text into a Guid.
        return (T?)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(stringValue);
    }

    /// <summary>
    /// A default value deletes the entry instead of storing it, so no property can place a null
    /// value in the dictionary.
    /// </summary>
    private void WrappedSet<T>(string key, T value)
    {
        // Only exact defaults count: an empty string is not equal to null, so "" is stored as an
        // entry, while Guid.Empty is removed.
        if (Equals(value, default(T)))
        {
            this.Remove(key);
        }
        else
        {
            // Stores the value's text; for the string and Guid properties here, that text is read
            // back unchanged by WrappedGet.
            this[key] = value!.ToString()!;
        }
    }
}
