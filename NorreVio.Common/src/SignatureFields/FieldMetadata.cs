/*
 * Describes every built-in signature field: its key, form label, sample placeholder, editability,
 * HTML input type, typing hints and display group. The static constructor fills DerivedFieldNames
 * and sets up a Lazy that builds the built-in list on first use of BuiltInFields. AllFieldNames
 * joins those names with the derived ones. The order of ConstructBuiltInFields is the order of
 * BuiltInFields. The Name strings are the dictionary keys the signature extractor looks up, so a
 * rename must be matched there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.Common.SignatureFields;

public class FieldMetadata
{
    /// <summary>
    /// Lazy defers building the list and, with its default mode, builds it once even under
    /// concurrent access.
    /// </summary>
    private static readonly Lazy<FieldMetadata[]> _builtInFields;

    /// <summary>
    /// DerivedFieldNames has no initializer, so it is assigned here; the names it uses are
    /// constants, so their order of initialization does not matter.
    /// </summary>
    static FieldMetadata()
    {
        DerivedFieldNames =
        [
            QrCodeUrlFieldName,
            QrCodeWithImageUrlFieldName
        ];

        // ToArray runs the iterator once, so each field object is created a single time and
        // shared.
        _builtInFields = new Lazy<FieldMetadata[]>(() => ConstructBuiltInFields().ToArray());
    }

    /// <summary>
    /// Null strings throw ArgumentNullException. Group defaults to Other when omitted, though every
    /// built-in field passes one.
    /// </summary>
    public FieldMetadata(string name, string description, string placeholder, bool isEditable, string inputType,
        AutoCorrect autoCorrect, AutoCapitalize autoCapitalize, SpellCheck spellCheck, FieldGroup group = FieldGroup.Other)
    {
        Name = name ?? throw new ArgumentNullException(nameof(name));
        Description = description ?? throw new ArgumentNullException(nameof(description));
        Placeholder = placeholder ?? throw new ArgumentNullException(nameof(placeholder));
        IsEditable = isEditable;
        InputType = inputType ?? throw new ArgumentNullException(nameof(inputType));
        AutoCorrect = autoCorrect;
        AutoCapitalize = autoCapitalize;
        SpellCheck = spellCheck;
        Group = group;
    }

    /// <summary>
    ///     Name of the field
    /// </summary>
    public string Name { get; }

    /// <summary>
    ///     UI Name of the Field
    /// </summary>
    public string Description { get; }

    /// <summary>
    ///     Placeholder for the Field
    /// </summary>
    public string Placeholder { get; }

    /// <summary>
    ///     Whether the Field can be changed by the user
    /// </summary>
    public bool IsEditable { get; }

    /// <summary>
    ///     Input type
    /// </summary>
    public string InputType { get; }

    /// <summary>
    ///     AutoCorrect attribute (on field inputs in editing form)
    /// </summary>
    public AutoCorrect AutoCorrect { get; }

    /// <summary>
    ///     AutoCapitalise attribute (on field inputs in editing form)
    /// </summary>
    public AutoCapitalize AutoCapitalize { get; }

    /// <summary>
    ///     SpellCheck attribute (on field inputs in editing form)
    /// </summary>
    public SpellCheck SpellCheck { get; }

    /// <summary>
    ///     Display group for the field (used in the editing form)
    /// </summary>
    public FieldGroup Group { get; }

    /// <summary>
    /// Returns the same cached array on every call.
    /// </summary>
    public static FieldMetadata[] BuiltInFields => _builtInFields.Value;

    /// <summary>
    /// Builds a new array on each call: 23 built-in names followed by QrCodeUrl and
    /// QrCodeWithImageUrl, 25 in all.
    /// </summary>
    public static string[] AllFieldNames => BuiltInFields.Select(f => f.Name).Concat(DerivedFieldNames).ToArray();

    /// <summary>
    /// Each yield adds one field, in the order callers of BuiltInFields see.
    /// </summary>
    private static IEnumerable<FieldMetadata> ConstructBuiltInFields()
    {
        // Honorific that AddDerivedFields puts into the vCard as the name prefix. Each word is
        // capitalized and spell check is off, since it is a short proper word.
        yield return new FieldMetadata(
            "Title",
            "Title",
            "Ms",
            true,
            "text",
            AutoCorrect.Off,
            AutoCapitalize.Words,
            SpellCheck.False,
            FieldGroup.Name);

        // Read by AddDerivedFields as the vCard given name.
        yield return new FieldMetadata(
            "GivenName",
            "Given name",
            "Susan",
            true,
            "text",
            AutoCorrect.Off,
            AutoCapitalize.Words,
            SpellCheck.False,
            FieldGroup.Name);

        // Read by AddDerivedFields as the vCard family name.
        yield return new FieldMetadata(
            "FamilyName",
            "Family name",
            "Chandler",
            true,
            "text",
            AutoCorrect.Off,
            AutoCapitalize.Words,
            SpellCheck.False,
            FieldGroup.Name);

        // Capitalization is off because post-nominals mix cases, as the sample shows; the value
        // becomes the vCard suffix.
        yield return new FieldMetadata(
            "PostNominals",
            "Post-nominal letters",
            "BA (Qld), LLB (Hons) (Qld)",
            true,
            "text",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Name);

        // The only built-in field with IsEditable false. The email input type lets browsers check
        // the address format. The value feeds the vCard and can come from an organization.
        yield return new FieldMetadata(
            "EmailAddress",
            "Email address",
            "susan.chandler@example.com",
            false,
            "email",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Contact);

        // Becomes the vCard title; autocorrect and spell check are on because the value is
        // ordinary text.
        yield return new FieldMetadata(
            "PositionTitle",
            "Position title",
            "Manager",
            true,
            "text",
            AutoCorrect.On,
            AutoCapitalize.Words,
            SpellCheck.True,
            FieldGroup.Role);

        // Not read by AddDerivedFields, so it never enters the vCard.
        yield return new FieldMetadata(
            "Department",
            "Department",
            "Hairdressing",
            true,
            "text",
            AutoCorrect.On,
            AutoCapitalize.Words,
            SpellCheck.True,
            FieldGroup.Role);

        // The key uses the Organization spelling that the extractor reads and sets, while the
        // label uses Organisation.
        yield return new FieldMetadata(
            "Organization",
            "Organisation",
            "Example Hair Studios",
            true,
            "text",
            AutoCorrect.Off,
            AutoCapitalize.Words,
            SpellCheck.False,
            FieldGroup.Role);

        // Capitalization is off so lowercase pronouns such as she/her stay as typed.
        yield return new FieldMetadata(
            "Pronoun",
            "Pronoun/s",
            "she/her",
            true,
            "text",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Name);

        // The tel input type brings up a phone keypad on many devices. The value feeds the vCard
        // and can come from an organization.
        yield return new FieldMetadata(
            "PhoneNumber",
            "Phone number",
            "+61491579455",
            true,
            "tel",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Contact);

        // Free text with spell check, not read by AddDerivedFields.
        yield return new FieldMetadata(
            "Location",
            "Location",
            "Brisbane, Australia",
            true,
            "text",
            AutoCorrect.On,
            AutoCapitalize.Words,
            SpellCheck.True,
            FieldGroup.Contact);

        // Can be filled from an organization's web site; the url input type lets browsers check
        // the format.
        yield return new FieldMetadata(
            "WebSiteUrl",
            "Web site URL",
            "https://www.example.com/",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Contact);

        // The placeholder is computed by GravatarUrl from the sample email when the list is first
        // built. An absolute LogoUrl also selects the QR code variant with an image.
        yield return new FieldMetadata(
            "LogoUrl",
            "Logo image URL",
            "susan.chandler@example.com".GravatarUrl().ToString(),
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Branding);

        // The social profile links below share the same settings: url input, no autocorrect,
        // capitalization or spell check, and the Social group.
        yield return new FieldMetadata(
            "LinkedInUrl",
            "LinkedIn profile URL",
            "https://linkedin.com/in/your-profile",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Social);

        yield return new FieldMetadata(
            "TwitterUrl",
            "Twitter profile URL",
            "https://twitter.com/your-profile",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Social);

        yield return new FieldMetadata(
            "InstagramUrl",
            "Instagram profile URL",
            "https://www.instagram.com/your-profile/",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Social);

        yield return new FieldMetadata(
            "FacebookUrl",
            "Facebook profile URL",
            "https://www.facebook.com/your-profile/",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Social);

        yield return new FieldMetadata(
            "YouTubeUrl",
            "YouTube channel URL",
            "https://www.youtube.com/@your-channel",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Social);

        yield return new FieldMetadata(
            "TikTokUrl",
            "TikTok profile URL",
            "https://www.tiktok.com/@your-profile",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Social);

        yield return new FieldMetadata(
            "ThreadsUrl",
            "Threads profile URL",
            "https://www.threads.net/@your-profile",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Social);

        yield return new FieldMetadata(
            "BlueskyUrl",
            "Bluesky profile URL",
            "https://bsky.app/profile/your-profile.bsky.social",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Social);
        
        // The sample number matches the phone placeholder without its plus sign.
        yield return new FieldMetadata(
            "WhatsAppUrl",
            "WhatsApp chat URL",
            "https://wa.me/61491579455",
            true,
            "url",
            AutoCorrect.Off,
            AutoCapitalize.Off,
            SpellCheck.False,
            FieldGroup.Social);

        // The only field in the Footer group; sentence capitalization fits its prose.
        yield return new FieldMetadata(
            "FooterText",
            "Footer text",
            "Liability limited by a scheme approved under professional standards legislation",
            true,
            "text",
            AutoCorrect.On,
            AutoCapitalize.Sentences,
            SpellCheck.True,
            FieldGroup.Footer);
    }

    #region Advanced Fields

    /// <summary>
    /// Key that AddDerivedFields writes; it is listed in DerivedFieldNames, not BuiltInFields.
    /// </summary>
    public const string QrCodeUrlFieldName = "QrCodeUrl";
    /// <summary>
    /// Holds the plain QR code URL when no absolute logo is available.
    /// </summary>
    public const string QrCodeWithImageUrlFieldName = "QrCodeWithImageUrl";

    /// <summary>
    ///     The list of fields that the NorreVio server or frontend provides dynamically.
    ///     They are usually limited fields, and the user can't set or edit them.
    /// </summary>
    public static string[] DerivedFieldNames { get; }

    #endregion
}
