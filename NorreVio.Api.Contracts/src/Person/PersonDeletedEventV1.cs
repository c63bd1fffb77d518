/*
 * Event naming a person by id only. NotDefault makes Guid.Empty fail validation, although the
 * constructor accepts it.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Person;

public class PersonDeletedEventV1 : IEvent
{
    protected PersonDeletedEventV1()
    {
    }

    public PersonDeletedEventV1(
        Guid personId)
    {
        PersonId = personId;
    }

    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }
}
