/*
 * Empty reply confirming a single signature update; carries no data.
 */
namespace NorreVio.Api.Contracts.Person.Signatures;

public class UpdateSignatureResponseV1 : IResponse
{
    public UpdateSignatureResponseV1() { }
}
