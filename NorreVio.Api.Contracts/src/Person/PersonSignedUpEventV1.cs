/*
 * Event carrying a person record, with that record's id exposed as PersonId.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Person;

public class PersonSignedUpEventV1 : IEvent, IRegardingPerson
{
    protected PersonSignedUpEventV1()
    {
    }

    public PersonSignedUpEventV1(PersonReadDto person)
    {
        Person = person ?? throw new ArgumentNullException(nameof(person));
    }

    /// <summary>
    /// Get-only, so only the constructor sets it, and that constructor rejects null.
    /// </summary>
    [Required]
    public PersonReadDto Person { get; }

    /// <summary>
    /// Read from Person; NotDefault rejects Guid.Empty.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid PersonId => Person.PersonId;
}
