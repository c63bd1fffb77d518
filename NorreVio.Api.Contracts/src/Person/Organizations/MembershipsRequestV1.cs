/*
 * Parameterless GET for organization memberships; neither the route nor the type carries any
 * person or organization id.
 */
namespace NorreVio.Api.Contracts.Person.Organizations;

public class MembershipsRequestV1 :
    IRequest<MembershipsRequestV1, MembershipsResponseV1>
{
    public const string RouteTemplate = "api/person/organizations/memberships/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    public MembershipsRequestV1()
    {
    }
}
