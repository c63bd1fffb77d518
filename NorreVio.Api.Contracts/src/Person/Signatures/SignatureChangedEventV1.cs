/*
 * Event carrying the changed signature's full read view; the person id it concerns is derived from
 * that view.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class SignatureChangedEventV1 : IEvent, IRegardingPerson
{
    protected SignatureChangedEventV1() { }

    public SignatureChangedEventV1(SignatureReadDto signature)
    {
        NullGuard.NotNull(signature, nameof(signature));

        Signature = signature;
    }

    [Required]
    public SignatureReadDto Signature { get; set; }

    /// <summary>
    /// JsonIgnore keeps System.Text.Json from writing this derived value; readers get it back from
    /// Signature.PersonId instead.
    /// </summary>
    [Computed]
    [JsonIgnore]
    public Guid PersonId => Signature.PersonId;
}
