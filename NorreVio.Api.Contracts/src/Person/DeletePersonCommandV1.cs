/*
 * Posts to the person-delete route and has no body fields, so it names no person itself.
 */
namespace NorreVio.Api.Contracts.Person;

public class DeletePersonCommandV1 : ICommand<DeletePersonCommandV1, DeletePersonResponseV1>
{
    public const string RouteTemplate = "api/person/delete/v1";

    public DeletePersonCommandV1()
    {
    }

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
