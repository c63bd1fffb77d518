/*
 * Asks by POST for several people at once, listed by id.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class FetchPeopleRequestV1 : IRequest<FetchPeopleRequestV1, FetchPeopleResponseV1>
{
    public const string RouteTemplate = "api/person/many/v1";

    protected FetchPeopleRequestV1()
    {
    }

    /// <summary>
    /// params lets callers pass ids one by one. Passing none gives an empty array, which [Required]
    /// still accepts.
    /// </summary>
    public FetchPeopleRequestV1(
        params Guid[] personIds)
    {
        PersonIds = personIds ?? throw new ArgumentNullException(nameof(personIds));
    }

    [Required]
    public Guid[] PersonIds { get; set; }

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
