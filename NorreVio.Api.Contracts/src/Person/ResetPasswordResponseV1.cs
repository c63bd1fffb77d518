namespace NorreVio.Api.Contracts.Person;

/// <summary>
/// Empty acknowledgement for a password reset.
/// </summary>
public class ResetPasswordResponseV1 :
    IResponse
{
    public ResetPasswordResponseV1()
    {
    }
}
