/*
 * Command asking for an email address, identified only by its Guid, to be converted to an
 * individual mailbox; its response type has no members.
 */
using System;
using System.ComponentModel.DataAnnotations;

using NullGuard;

using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.EmailAddresses;

public class
    ConvertEmailAddressToIndividualMailboxCommandV1 : ICommand<ConvertEmailAddressToIndividualMailboxCommandV1,
        ConvertEmailAddressToIndividualMailboxResponseV1>
{
    public ConvertEmailAddressToIndividualMailboxCommandV1(Guid emailAddressId)
    {
        EmailAddressId = emailAddressId;
    }

    // required for serialisation
    protected ConvertEmailAddressToIndividualMailboxCommandV1()
    {
    }

    /// <summary>
    /// Required alone accepts Guid.Empty because a Guid is never null, so NotDefault is also
    /// applied to the id.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid EmailAddressId { get; set; }

    public const string RouteTemplate = "api/email-addresses/{emailAddressId}/convert-to-individual/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
