/*
 * Asks to update one signature from a SignatureUpdateDto; both route placeholders are derived from
 * the dto, so the command stores no ids of its own.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class UpdateSignatureCommandV1 :
    ICommand<UpdateSignatureCommandV1, UpdateSignatureResponseV1>,
    IRegardingPerson
{
    public const string RouteTemplate = "api/person/{personId}/signatures/{signatureId}/update/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected UpdateSignatureCommandV1() { }

    public UpdateSignatureCommandV1(SignatureUpdateDto signature)
    {
        NullGuard.NotNull(signature, nameof(signature));

        Signature = signature;
    }

    [Required]
    public SignatureUpdateDto Signature { get; set; }

    /// <summary>
    /// Both computed ids read from Signature on every access, so a null Signature makes either one
    /// throw NullReferenceException.
    /// </summary>
    [Computed]
    public Guid SignatureId => Signature.Id;

    [Computed]
    public Guid PersonId => Signature.PersonId;
}
