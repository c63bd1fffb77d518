/*
 * Asks by GET for a QR code of a payload; the route template puts the payload in the path as
 * {payload}.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.QrCodes;

public class FetchQrCodeRequestV1 : IRequest<FetchQrCodeRequestV1, FetchQrCodeResponseV1>
{
    protected FetchQrCodeRequestV1()
    {
    }

    /// <summary>
    /// Throws on null. An empty string passes here but fails [Required] validation.
    /// </summary>
    public FetchQrCodeRequestV1(string payload)
    {
        Payload = payload ?? throw new ArgumentNullException(nameof(payload));
    }

    [Required]
    public string Payload { get; set; }

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;
    public const string RouteTemplate = "api/qr-codes/{payload}/v1";
}
