/*
 * Client registration command sending a client name and redirect URIs; the response returns both
 * with a Guid ClientId, the type the MCP authorization and token contracts take as ClientId.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Mcp;

public class RegisterMcpClientCommandV1 : ICommand<RegisterMcpClientCommandV1, RegisterMcpClientResponseV1>
{
    public RegisterMcpClientCommandV1(string clientName, string[] redirectUris)
    {
        ClientName = clientName;
        RedirectUris = redirectUris;
    }

    // required for serialisation
    protected RegisterMcpClientCommandV1()
    {
    }

    [Required]
    public string ClientName { get; set; }

    [Required]
    public string[] RedirectUris { get; set; }

    public const string RouteTemplate = "api/mcp/register-mcp-client/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
