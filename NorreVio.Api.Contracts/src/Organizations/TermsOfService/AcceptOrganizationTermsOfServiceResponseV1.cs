/*
 * Empty acknowledgement of the terms-of-service command; it carries no data.
 */
namespace NorreVio.Api.Contracts.Organizations.TermsOfService;

public class AcceptOrganizationTermsOfServiceResponseV1 : IResponse
{
}
