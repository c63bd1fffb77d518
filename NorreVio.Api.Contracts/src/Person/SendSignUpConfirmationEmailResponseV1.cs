/*
 * Empty reply confirming the sign-up email request; carries no data.
 */
namespace NorreVio.Api.Contracts.Person;

public class SendSignUpConfirmationEmailResponseV1 :
    IResponse
{
    public SendSignUpConfirmationEmailResponseV1()
    {
    }
}
