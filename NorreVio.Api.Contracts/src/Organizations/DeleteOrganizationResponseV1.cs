/*
 * Empty reply confirming an organization deletion; carries no fields.
 */
namespace NorreVio.Api.Contracts.Organizations;

public class DeleteOrganizationResponseV1 : IResponse
{
    public DeleteOrganizationResponseV1()
    {
    }
}
