/*
 * Response to the authorization decision command, carrying one Required RedirectTo string; the
 * serialisation constructor leaves it unset until populated.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Mcp;

public class DecideMcpAuthorizationResponseV1 : IResponse
{
    public DecideMcpAuthorizationResponseV1(string redirectTo)
    {
        RedirectTo = redirectTo;
    }

    // required for serialisation
    protected DecideMcpAuthorizationResponseV1()
    {
    }

    [Required]
    public string RedirectTo { get; set; }
}
