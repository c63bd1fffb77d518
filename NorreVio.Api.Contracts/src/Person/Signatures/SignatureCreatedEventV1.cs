/*
 * Event carrying a newly created signature's read view; the person it concerns is derived from
 * that view.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class SignatureCreatedEventV1 :
    IEvent,
    IRegardingPerson
{
    protected SignatureCreatedEventV1() { } // For serialization only

    public SignatureCreatedEventV1(SignatureReadDto signature)
    {
        NullGuard.NotNull(signature, nameof(signature));

        Signature = signature;
    }

    [Required]
    public SignatureReadDto Signature { get; set; }

    /// <summary>
    /// Unlike SignatureChangedEventV1, this property has no JsonIgnore, so System.Text.Json would
    /// include it when writing.
    /// </summary>
    [Computed]
    public Guid PersonId => Signature.PersonId;
}
