/*
 * Wraps a single PersonReadDto that answers FetchPersonRequestV1. The constructor throws on null,
 * and validation requires the person.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class FetchPersonResponseV1 : IResponse
{
    protected FetchPersonResponseV1()
    {
    }

    public FetchPersonResponseV1(PersonReadDto person)
    {
        Person = person ?? throw new ArgumentNullException(nameof(person));
    }

    [Required]
    public PersonReadDto Person { get; set; }
}
