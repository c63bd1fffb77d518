/*
 * Asks by GET for a QR code of a payload combined with an image given by URL; both values fill the
 * route template's path placeholders.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.QrCodes;

public class FetchQrCodeWithImageRequestV1 : IRequest<FetchQrCodeWithImageRequestV1, FetchQrCodeWithImageResponseV1>
{
    protected FetchQrCodeWithImageRequestV1()
    {
    }

    /// <summary>
    /// Throws if either argument is null.
    /// </summary>
    public FetchQrCodeWithImageRequestV1(string payload, Uri imageUrl)
    {
        Payload = payload ?? throw new ArgumentNullException(nameof(payload));
        ImageUrl = imageUrl ?? throw new ArgumentNullException(nameof(imageUrl));
    }

    [Required]
    public string Payload { get; set; }

    [Required]
    public Uri ImageUrl { get; set; }

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;
    /// <summary>
    /// Both placeholders sit in the path, so their values need URL-encoding when the route is
    /// filled. Otherwise a URL's slashes would split the path into extra segments.
    /// </summary>
    public const string RouteTemplate = "api/qr-codes/{payload}/image/{imageUrl}/v1";
}
