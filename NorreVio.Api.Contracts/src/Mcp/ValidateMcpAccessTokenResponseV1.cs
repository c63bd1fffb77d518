/*
 * Access token check result with three ids, person, grant and client, each also marked NotDefault
 * because Required alone never rejects a Guid, so Guid.Empty would otherwise pass.
 */
using System;
using System.ComponentModel.DataAnnotations;

using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Mcp;

public class ValidateMcpAccessTokenResponseV1 : IResponse
{
    public ValidateMcpAccessTokenResponseV1(Guid personId, Guid grantId, Guid clientId)
    {
        PersonId = personId;
        GrantId = grantId;
        ClientId = clientId;
    }

    // required for serialisation
    protected ValidateMcpAccessTokenResponseV1()
    {
    }

    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }

    [Required]
    [NotDefault]
    public Guid GrantId { get; set; }

    [Required]
    [NotDefault]
    public Guid ClientId { get; set; }
}
