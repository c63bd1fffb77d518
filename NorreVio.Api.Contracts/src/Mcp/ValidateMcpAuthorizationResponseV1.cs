/*
 * Authorization check result returning the client's name and a scope string; unlike in the
 * request, Scope here is Required, so it is expected even when the request left scope out.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Mcp;

public class ValidateMcpAuthorizationResponseV1 : IResponse
{
    public ValidateMcpAuthorizationResponseV1(string clientName, string scope)
    {
        ClientName = clientName;
        Scope = scope;
    }

    // required for serialisation
    protected ValidateMcpAuthorizationResponseV1()
    {
    }

    [Required]
    public string ClientName { get; set; }

    [Required]
    public string Scope { get; set; }
}
