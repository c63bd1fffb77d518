/*
 * Asks to create a signature from a SignatureCreateDto; the person id for the route is read from
 * the dto rather than stored separately.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class CreateSignatureCommandV1 :
    ICommand<CreateSignatureCommandV1, CreateSignatureResponseV1>,
    IRegardingPerson
{
    public const string RouteTemplate = "api/person/{personId}/signatures/create/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected CreateSignatureCommandV1() { }

    public CreateSignatureCommandV1(SignatureCreateDto signature)
    {
        NullGuard.NotNull(signature, nameof(signature));

        Signature = signature;
    }

    [Required]
    public SignatureCreateDto Signature { get; set; }

    /// <summary>
    /// Read from Signature on each access, so it tracks later changes; if Signature is null,
    /// reading it throws NullReferenceException.
    /// </summary>
    [Computed]
    public Guid PersonId => Signature.PersonId;
}
