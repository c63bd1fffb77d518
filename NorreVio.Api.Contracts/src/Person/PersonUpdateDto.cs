/*
 * Carries a person's editable details: the names are required and guarded, while the phone number
 * and picture URL are optional and set only through their setters.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class PersonUpdateDto
{
    protected PersonUpdateDto() { } // serialization only

    public PersonUpdateDto(Guid personId, string givenName, string familyName)
    {
        NullGuard.NotNull(givenName, nameof(givenName));
        NullGuard.NotNull(familyName, nameof(familyName));

        PersonId = personId;
        GivenName = givenName;
        FamilyName = familyName;
    }

    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }

    [Required]
    public string GivenName { get; set; }

    [Required]
    public string FamilyName { get; set; }

    /// <summary>
    /// The constructor does not take this value, so it stays null unless assigned, for example in
    /// an object initializer after construction.
    /// </summary>
    [Optional]
    public string? PhoneNumber { get; set; }

    [Optional]
    public Uri? ProfilePictureUrl { get; set; }
}
