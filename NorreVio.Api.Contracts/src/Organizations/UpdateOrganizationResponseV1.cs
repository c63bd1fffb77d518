/*
 * Empty acknowledgement of the organization update command; it carries no data.
 */
namespace NorreVio.Api.Contracts.Organizations;

public class UpdateOrganizationResponseV1 : IResponse
{
}
