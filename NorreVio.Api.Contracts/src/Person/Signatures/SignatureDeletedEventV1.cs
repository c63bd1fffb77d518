/*
 * Event naming a deleted signature and its owner by id only; unlike the created and changed
 * events, it holds no SignatureReadDto.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class SignatureDeletedEventV1 :
    IEvent,
    IRegardingPerson
{
    protected SignatureDeletedEventV1() { } // For serialization only

    public SignatureDeletedEventV1(Guid personId, Guid signatureId)
    {
        // Both ids are stored as given, with no check here.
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
