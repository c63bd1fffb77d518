/*
 * Event recording a signature render, by signature id and person id.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class SignatureRenderedEventV1 : IEvent, IRegardingPerson
{
    protected SignatureRenderedEventV1() { } // For serialization only

    public SignatureRenderedEventV1(Guid personId, Guid signatureId)
    {
        PersonId = personId;
        SignatureId = signatureId;
    }

    [Required]
    [NotDefault]
    public Guid SignatureId { get; set; }

    /// <summary>
    /// The property is get-only, so only the constructor assigns it; an instance made by the
    /// protected constructor keeps Guid.Empty unless a serializer sets it some other way.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid PersonId { get; }
}
