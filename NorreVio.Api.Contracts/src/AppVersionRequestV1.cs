/*
 * Carries a client's name and version by POST to the app-version route, and its type arguments
 * pair it with AppVersionResponseV1. The public constructor throws on null for either value, and
 * [Required] flags missing ones during validation.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts;

public class AppVersionRequestV1 : IRequest<AppVersionRequestV1, AppVersionResponseV1>
{
    public const string RouteTemplate = "api/app-version/v1";

    protected AppVersionRequestV1()
    {
    }

    public AppVersionRequestV1(string clientName, Version clientVersion)
    {
        ClientName = clientName ?? throw new ArgumentNullException(nameof(clientName));
        ClientVersion = clientVersion ?? throw new ArgumentNullException(nameof(clientVersion));
    }

    [Required]
    public string ClientName { get; set; }

    [Required]
    public Version ClientVersion { get; set; }

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
