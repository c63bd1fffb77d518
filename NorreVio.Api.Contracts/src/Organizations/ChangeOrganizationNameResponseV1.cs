/*
 * Empty reply confirming an organization rename; it carries no data.
 */
namespace NorreVio.Api.Contracts.Organizations;

public class ChangeOrganizationNameResponseV1 : IResponse
{
    public ChangeOrganizationNameResponseV1()
    {
    }
}
