/*
 * Empty reply confirming a signature was unarchived; carries no data.
 */
namespace NorreVio.Api.Contracts.Person.Signatures;

public class UnarchiveSignatureResponseV1 : IResponse
{
    public UnarchiveSignatureResponseV1() { }
}
