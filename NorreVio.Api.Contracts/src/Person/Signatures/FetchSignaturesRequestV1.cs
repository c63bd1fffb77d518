/*
 * Describes a GET request for all of one person's signatures, paired with
 * FetchSignaturesResponseV1; the single PersonId matches the route's personId placeholder and
 * IRegardingPerson.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class FetchSignaturesRequestV1 :
    IRequest<FetchSignaturesRequestV1, FetchSignaturesResponseV1>,
    IRegardingPerson
{
    public const string RouteTemplate = "api/person/{personId}/signatures/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected FetchSignaturesRequestV1() { } // serialization only

    public FetchSignaturesRequestV1(Guid personId)
    {
        PersonId = personId;
    }

    /// <summary>
    /// The constructor stores any Guid as given, so a default Guid is caught only when validation
    /// runs NotDefault.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }
}
