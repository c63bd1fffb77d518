/*
 * Empty response returned after registering an email address.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.EmailAddresses;

public class RegisterEmailAddressResponseV1 : IResponse
{
    public RegisterEmailAddressResponseV1()
    {
    }
}
