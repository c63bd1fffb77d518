/*
 * Empty response for the shared mailbox conversion command; it has no properties.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.EmailAddresses;

public class
    ConvertEmailAddressToSharedMailboxResponseV1 : IResponse
{
    public ConvertEmailAddressToSharedMailboxResponseV1()
    {
    }
}
