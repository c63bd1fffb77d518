/*
 * Empty response for the individual mailbox conversion command; it has no properties.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.EmailAddresses;

public class
    ConvertEmailAddressToIndividualMailboxResponseV1 : IResponse
{
    public ConvertEmailAddressToIndividualMailboxResponseV1()
    {
    }
}
