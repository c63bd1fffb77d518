/*
 * A POST command paired with UnarchiveSignatureResponseV1 whose route carries a person ID and a
 * signature ID; IRegardingPerson exposes PersonId, and validation, not the constructor, checks
 * both.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

/// <summary>
/// Reverses ArchiveSignatureCommandV1.
/// </summary>
public class UnarchiveSignatureCommandV1 :
    ICommand<UnarchiveSignatureCommandV1, UnarchiveSignatureResponseV1>,
    IRegardingPerson
{
    public const string RouteTemplate = "api/person/{personId}/signatures/{signatureId}/unarchive/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    /// <summary>
    /// Lets a serialiser create the object and then fill both IDs through the setters.
    /// </summary>
    protected UnarchiveSignatureCommandV1() { }

    /// <summary>
    /// Arguments are stored unchecked.
    /// </summary>
    public UnarchiveSignatureCommandV1(Guid personId, Guid signatureId)
    {
        PersonId = personId;
        SignatureId = signatureId;
    }

    /// <summary>
    /// Both IDs must be non-empty Guids.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }

    [Required]
    [NotDefault]
    public Guid SignatureId { get; set; }
}
