/*
 * Returns the server's version. The constructor throws ArgumentNullException on null, and
 * [Required] makes the value mandatory during validation.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts;

public class AppVersionResponseV1 : IResponse
{
    protected AppVersionResponseV1()
    {
    }

    public AppVersionResponseV1(Version serverVersion)
    {
        ServerVersion = serverVersion ?? throw new ArgumentNullException(nameof(serverVersion));
    }

    [Required]
    public Version ServerVersion { get; set; }
}
