/*
 * Empty reply confirming a person update; carries no data.
 */
namespace NorreVio.Api.Contracts.Person;

public class UpdatePersonResponseV1 :
    IResponse
{
    public UpdatePersonResponseV1()
    {
    }
}
