/*
 * Returns an image as raw bytes together with its content type. The constructor throws if either
 * is null, and both are required.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.QrCodes;

public class FetchQrCodeResponseV1 : IResponse
{
    protected FetchQrCodeResponseV1()
    {
    }

    public FetchQrCodeResponseV1(string contentType, byte[] imageBytes)
    {
        ContentType = contentType ?? throw new ArgumentNullException(nameof(contentType));
        ImageBytes = imageBytes ?? throw new ArgumentNullException(nameof(imageBytes));
    }

    [Required]
    public string ContentType { get; set; }

    /// <summary>
    /// [Required] rejects null but accepts an empty byte array.
    /// </summary>
    [Required]
    public byte[] ImageBytes { get; set; }
}
