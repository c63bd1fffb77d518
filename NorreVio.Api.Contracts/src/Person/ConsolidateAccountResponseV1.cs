/*
 * Empty reply to ConsolidateAccountCommandV1; it carries no data.
 */
namespace NorreVio.Api.Contracts.Person;

public class ConsolidateAccountResponseV1 : IResponse
{
    public ConsolidateAccountResponseV1()
    {
    }
}
