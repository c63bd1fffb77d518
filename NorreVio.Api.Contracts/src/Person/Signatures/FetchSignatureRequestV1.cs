/*
 * Reads one signature of one person with a GET; the reply wraps a SignatureReadDto.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class FetchSignatureRequestV1 :
    IRequest<FetchSignatureRequestV1, FetchSignatureResponseV1>,
    IRegardingPerson
{
    /// <summary>
    /// Unlike the other signature routes, this one has no action segment before the version,
    /// matching the fetch-by-id shape of FetchOrganizationRequestV1.
    /// </summary>
    public const string RouteTemplate = "api/person/{personId}/signatures/{signatureId}/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected FetchSignatureRequestV1() { } // serialization only

    public FetchSignatureRequestV1(Guid personId, Guid signatureId)
    {
        PersonId = personId;
        SignatureId = signatureId;
    }

    [Required]
    [NotDefault]
    public Guid SignatureId { get; set; }

    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }
}
