/*
 * Request that checks an MCP authorization request: client id, redirect URI, response type and
 * PKCE code challenge with its method, plus optional scope and resource.
 * DecideMcpAuthorizationCommandV1 carries these same fields plus state and Approved, and the
 * response returns the client name and a scope.
 */
using System;
using System.ComponentModel.DataAnnotations;

using NullGuard;

using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Mcp;

public class
    ValidateMcpAuthorizationRequestV1 : IRequest<ValidateMcpAuthorizationRequestV1,
        ValidateMcpAuthorizationResponseV1>
{
    /// <summary>
    /// Only scope and resource are marked AllowNull; every other string argument is expected to be
    /// set, and clientId must not be Guid.Empty.
    /// </summary>
    public ValidateMcpAuthorizationRequestV1(
        Guid clientId,
        string redirectUri,
        string responseType,
        string codeChallenge,
        string codeChallengeMethod,
        [AllowNull] string scope,
        [AllowNull] string resource)
    {
        ClientId = clientId;
        RedirectUri = redirectUri;
        ResponseType = responseType;
        CodeChallenge = codeChallenge;
        CodeChallengeMethod = codeChallengeMethod;
        Scope = scope;
        Resource = resource;
    }

    // required for serialisation
    protected ValidateMcpAuthorizationRequestV1()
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

    public const string RouteTemplate = "api/mcp/validate-mcp-authorization/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
