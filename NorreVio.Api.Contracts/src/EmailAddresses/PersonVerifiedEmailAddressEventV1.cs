/*
 * Event contract carrying a person's id and the verified address as an EmailAddressDto;
 * implementing IRegardingPerson lets it be passed wherever an IRegardingPerson is accepted, with
 * PersonId read through that interface.
 */
using System;
using System.ComponentModel.DataAnnotations;

using NullGuard;

using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.EmailAddresses;

public class PersonVerifiedEmailAddressEventV1 : IEvent, IRegardingPerson
{
    public PersonVerifiedEmailAddressEventV1(Guid personId, EmailAddressDto emailAddress)
    {
        PersonId = personId;
        EmailAddress = emailAddress;
    }

    // required for serialisation
    protected PersonVerifiedEmailAddressEventV1()
    {
    }

    [Required]
    public EmailAddressDto EmailAddress { get; set; }

    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }
}
