/*
 * Empty reply confirming a password reset message request; no data.
 */
namespace NorreVio.Api.Contracts.Person;

public class SendPasswordResetMessageResponseV1 :
    IResponse
{
    public SendPasswordResetMessageResponseV1()
    {
    }
}
