/*
 * Empty response for the verify email address command.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.EmailAddresses;

public class VerifyEmailAddressResponseV1 : IResponse
{
    public VerifyEmailAddressResponseV1()
    {
    }
}
