/*
 * Empty reply confirming a signature deletion; carries no data.
 */
namespace NorreVio.Api.Contracts.Person.Signatures;

public class DeleteSignatureResponseV1 : IResponse
{
    public DeleteSignatureResponseV1() { }
}
