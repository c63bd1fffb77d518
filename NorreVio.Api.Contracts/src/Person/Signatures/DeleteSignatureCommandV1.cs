/*
 * Asks to delete one signature of one person; both ids fill the route placeholders, and the shape
 * matches ArchiveSignatureCommandV1 apart from the route.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class DeleteSignatureCommandV1 :
    ICommand<DeleteSignatureCommandV1, DeleteSignatureResponseV1>,
    IRegardingPerson
{
    /// <summary>
    /// Deletion is sent as a POST to a route ending in delete, not with the HTTP DELETE verb.
    /// </summary>
    public const string RouteTemplate = "api/person/{personId}/signatures/{signatureId}/delete/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected DeleteSignatureCommandV1() { }

    public DeleteSignatureCommandV1(Guid personId, Guid signatureId)
    {
        PersonId = personId;
        SignatureId = signatureId;
    }

    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }

    [Required]
    [NotDefault]
    public Guid SignatureId { get; set; }
}
