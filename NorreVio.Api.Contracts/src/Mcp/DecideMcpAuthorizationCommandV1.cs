/*
 * Command carrying an approve-or-deny decision on an MCP client's authorization request. It
 * repeats the client id, redirect URI, response type, PKCE code challenge and method, scope and
 * resource that ValidateMcpAuthorizationRequestV1 sends, adding the client's state value and the
 * Approved flag; the response holds only a RedirectTo string.
 */
using System;
using System.ComponentModel.DataAnnotations;

using NullGuard;

using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Mcp;

public class
    DecideMcpAuthorizationCommandV1 : ICommand<DecideMcpAuthorizationCommandV1, DecideMcpAuthorizationResponseV1>
{
    /// <summary>
    /// AllowNull on scope, resource and state lets those three arguments be null; the other strings
    /// are expected to be set.
    /// </summary>
    public DecideMcpAuthorizationCommandV1(Guid clientId, string redirectUri, string responseType, string codeChallenge, string codeChallengeMethod, [AllowNull] string scope, [AllowNull] string resource, [AllowNull] string state, bool approved)
    {
        ClientId = clientId;
        RedirectUri = redirectUri;
        ResponseType = responseType;
        CodeChallenge = codeChallenge;
        CodeChallengeMethod = codeChallengeMethod;
        Scope = scope;
        Resource = resource;
        State = state;
        Approved = approved;
    }

    // required for serialisation
    protected DecideMcpAuthorizationCommandV1()
    {
    }

    [Required]
    [NotDefault]
    public Guid ClientId { get; set; }

    [Required]
    public string RedirectUri { get; set; }

    [Required]
    public string ResponseType { get; set; }

    [Required]
    public string CodeChallenge { get; set; }

    [Required]
    public string CodeChallengeMethod { get; set; }

    [Optional]
    public string Scope { get; set; }

    [Optional]
    public string Resource { get; set; }

    [Optional]
    public string State { get; set; }

    /// <summary>
    /// Required never rejects a bool, so false passes validation as an ordinary value.
    /// </summary>
    [Required]
    public bool Approved { get; set; }

    public const string RouteTemplate = "api/mcp/decide-mcp-authorization/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
