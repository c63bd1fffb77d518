/*
 * Empty reply to ChangePasswordCommandV1; it carries no data.
 */
namespace NorreVio.Api.Contracts.Person;

public class ChangePasswordResponseV1 : IResponse
{
    public ChangePasswordResponseV1()
    {
    }
}
