/*
 * Registration result echoing the client name and redirect URIs together with the assigned client
 * id.
 */
using System;
using System.ComponentModel.DataAnnotations;

using NullGuard;

using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Mcp;

public class RegisterMcpClientResponseV1 : IResponse
{
    public RegisterMcpClientResponseV1(Guid clientId, string clientName, string[] redirectUris)
    {
        ClientId = clientId;
        ClientName = clientName;
        RedirectUris = redirectUris;
    }

    // required for serialisation
    protected RegisterMcpClientResponseV1()
    {
    }

    /// <summary>
    /// NotDefault is needed because Required cannot reject Guid.Empty; a Guid is never null.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid ClientId { get; set; }

    [Required]
    public string ClientName { get; set; }

    [Required]
    public string[] RedirectUris { get; set; }
}
