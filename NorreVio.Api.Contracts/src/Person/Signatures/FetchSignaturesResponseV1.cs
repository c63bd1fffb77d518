/*
 * Reply carrying several signatures as an array of SignatureReadDto.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class FetchSignaturesResponseV1 : IResponse
{
    protected FetchSignaturesResponseV1() { } // used during serialization

    public FetchSignaturesResponseV1(SignatureReadDto[] signatures)
    {
        // Only null is guarded here; Required also rejects only null for arrays, so a reply with
        // zero signatures is valid.
        NullGuard.NotNull(signatures, nameof(signatures));

        Signatures = signatures;
    }

    [Required]
    public SignatureReadDto[] Signatures { get; set; }
}
