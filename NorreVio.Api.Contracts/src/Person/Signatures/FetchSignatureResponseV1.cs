/*
 * Reply to FetchSignatureRequestV1 wrapping the signature's read view.
 */
namespace NorreVio.Api.Contracts.Person.Signatures;

using System.ComponentModel.DataAnnotations;

public class FetchSignatureResponseV1 : IResponse
{
    protected FetchSignatureResponseV1() { } // serialization only

    public FetchSignatureResponseV1(SignatureReadDto signature)
    {
        NullGuard.NotNull(signature, nameof(signature));

        Signature = signature;
    }

    [Required]
    public SignatureReadDto Signature { get; set; }
}
