/*
 * Reply to signature creation carrying the new signature's id.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class CreateSignatureResponseV1 : IResponse
{
    protected CreateSignatureResponseV1() { } // serialization only

    public CreateSignatureResponseV1(Guid signatureId)
    {
        // The id is stored as given, with no check here.
        SignatureId = signatureId;
    }

    [Required]
    [NotDefault]
    public Guid SignatureId { get; set; }
}
