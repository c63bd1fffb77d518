/*
 * Command registering an email address string for a person; the address must pass the EmailAddress
 * attribute check and the person id must be set.
 */
using System;
using System.ComponentModel.DataAnnotations;

using NullGuard;

using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.EmailAddresses;

public class RegisterEmailAddressCommandV1 : ICommand<RegisterEmailAddressCommandV1, RegisterEmailAddressResponseV1>,
    IRegardingPerson
{
    public RegisterEmailAddressCommandV1(Guid personId, string emailAddress)
    {
        PersonId = personId;
        EmailAddress = emailAddress;
    }

    // required for serialisation
    public RegisterEmailAddressCommandV1()
    {
    }

    [Required]
    [EmailAddress]
    public string EmailAddress { get; set; }

    /// <summary>
    /// Satisfies IRegardingPerson; Required cannot reject a Guid, which is never null, so
    /// NotDefault is also applied against Guid.Empty.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }

    public const string RouteTemplate = "api/email-addresses/register/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
