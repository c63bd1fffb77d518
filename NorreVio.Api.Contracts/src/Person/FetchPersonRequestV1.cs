/*
 * Fetches one person by GET; it carries no fields of its own.
 */
namespace NorreVio.Api.Contracts.Person;

public class FetchPersonRequestV1 : IRequest<FetchPersonRequestV1, FetchPersonResponseV1>
{
    public const string RouteTemplate = "api/person/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;
}
