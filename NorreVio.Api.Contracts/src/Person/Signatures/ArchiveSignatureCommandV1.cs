/*
 * Asks to archive one signature owned by one person; both ids fill the route's placeholders and
 * nothing else is sent.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class ArchiveSignatureCommandV1 :
    ICommand<ArchiveSignatureCommandV1, ArchiveSignatureResponseV1>,
    IRegardingPerson
{
    public const string RouteTemplate = "api/person/{personId}/signatures/{signatureId}/archive/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected ArchiveSignatureCommandV1() { }

    public ArchiveSignatureCommandV1(Guid personId, Guid signatureId)
    {
        // Neither id is checked here; Guid.Empty is stored as given and any rejection is left to
        // validation of the marked properties.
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
