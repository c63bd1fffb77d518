/*
 * Event carrying a full person record, with that record's id exposed as PersonId.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Person;

public class PersonChangedEventV1 : IEvent, IRegardingPerson
{
    protected PersonChangedEventV1()
    {
    }

    public PersonChangedEventV1(PersonReadDto person)
    {
        Person = person ?? throw new ArgumentNullException(nameof(person));
    }

    [Required]
    public PersonReadDto Person { get; set; }

    /// <summary>
    /// Read from the nested Person on each access, so it throws NullReferenceException while Person
    /// is null. NotDefault rejects Guid.Empty.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid PersonId => Person.PersonId;
}
