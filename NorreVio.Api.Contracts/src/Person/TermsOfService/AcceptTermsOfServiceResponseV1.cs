/*
 * Empty reply confirming terms of service acceptance; carries no data.
 */
namespace NorreVio.Api.Contracts.Person.TermsOfService;

public class AcceptTermsOfServiceResponseV1 : IResponse
{
    public AcceptTermsOfServiceResponseV1()
    {
    }
}
