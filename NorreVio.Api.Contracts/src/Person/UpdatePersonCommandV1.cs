/*
 * Updates a person's details from a PersonUpdateDto; the route's person id is taken from the dto.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class UpdatePersonCommandV1 :
    ICommand<UpdatePersonCommandV1, UpdatePersonResponseV1>,
    IRegardingPerson
{
    public const string RouteTemplate = "api/person/{personId}/update/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    /// <summary>
    /// This parameterless constructor is public, unlike most here, and leaves Person null, so
    /// reading PersonId before Person is assigned throws.
    /// </summary>
    public UpdatePersonCommandV1() { }

    public UpdatePersonCommandV1(PersonUpdateDto person)
    {
        NullGuard.NotNull(person, nameof(person));

        Person = person;
    }

    [Computed]
    public Guid PersonId => Person.PersonId;

    [Required]
    public PersonUpdateDto Person { get; set; }
}
