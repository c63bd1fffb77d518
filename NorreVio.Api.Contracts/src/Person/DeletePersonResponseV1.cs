/*
 * Empty reply to DeletePersonCommandV1; it carries no data.
 */
namespace NorreVio.Api.Contracts.Person;

public class DeletePersonResponseV1 : IResponse
{
    public DeletePersonResponseV1()
    {
    }
}
