/*
 * Records acceptance of the terms of service with a POST that carries no fields; no person or id
 * is named.
 */
namespace NorreVio.Api.Contracts.Person.TermsOfService;

public class AcceptTermsOfServiceCommandV1 :
    ICommand<AcceptTermsOfServiceCommandV1, AcceptTermsOfServiceResponseV1>
{
    public const string RouteTemplate = "api/person/terms-of-service/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    public AcceptTermsOfServiceCommandV1()
    {
    }
}
