/*
 * Empty reply confirming a signature was archived; carries no data.
 */
namespace NorreVio.Api.Contracts.Person.Signatures;

public class ArchiveSignatureResponseV1 : IResponse
{
    public ArchiveSignatureResponseV1() { }
}
