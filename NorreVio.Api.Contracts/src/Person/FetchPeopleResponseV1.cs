/*
 * Carries an array of PersonReadDto that answers FetchPeopleRequestV1. The constructor throws on
 * null, and validation requires the array.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class FetchPeopleResponseV1 : IResponse
{
    protected FetchPeopleResponseV1()
    {
    }

    public FetchPeopleResponseV1(PersonReadDto[] people)
    {
        People = people ?? throw new ArgumentNullException(nameof(people));
    }

    [Required]
    public PersonReadDto[] People { get; set; }
}
