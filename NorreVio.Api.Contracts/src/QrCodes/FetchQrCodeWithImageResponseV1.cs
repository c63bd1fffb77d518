/*
 * Returns the produced image's bytes and content type. The constructor throws if either is null.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.QrCodes;

public class FetchQrCodeWithImageResponseV1 : IResponse
{
    protected FetchQrCodeWithImageResponseV1()
    {
    }

    public FetchQrCodeWithImageResponseV1(string contentType, byte[] imageBytes)
    {
        ContentType = contentType ?? throw new ArgumentNullException(nameof(contentType));
        ImageBytes = imageBytes ?? throw new ArgumentNullException(nameof(imageBytes));
    }

    /// <summary>
    /// Same shape as FetchQrCodeResponseV1, but the two are distinct types.
    /// </summary>
    [Required]
    public string ContentType { get; set; }

    /// <summary>
    /// [Required] accepts an empty array.
    /// </summary>
    [Required]
    public byte[] ImageBytes { get; set; }
}
