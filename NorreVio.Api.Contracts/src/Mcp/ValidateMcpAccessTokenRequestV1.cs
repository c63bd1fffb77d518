/*
 * Request sending an access token to be checked, POSTed to its route; the response returns a
 * person id, grant id and client id.
 */
using System.ComponentModel.DataAnnotations;

using NullGuard;

namespace NorreVio.Api.Contracts.Mcp;

public class
    ValidateMcpAccessTokenRequestV1 : IRequest<ValidateMcpAccessTokenRequestV1, ValidateMcpAccessTokenResponseV1>
{
    public ValidateMcpAccessTokenRequestV1(string accessToken)
    {
        AccessToken = accessToken;
    }

    // required for serialisation
    protected ValidateMcpAccessTokenRequestV1()
    {
    }

    [Required]
    public string AccessToken { get; set; }

    public const string RouteTemplate = "api/mcp/validate-mcp-access-token/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
