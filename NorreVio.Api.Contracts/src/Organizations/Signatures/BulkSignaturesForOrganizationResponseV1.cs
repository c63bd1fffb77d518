/*
 * Returns an organization's signatures as an array of dictionary-backed signature objects.
 */
namespace NorreVio.Api.Contracts.Organizations.Signatures;

public class BulkSignaturesForOrganizationResponseV1 : IResponse
{
    protected BulkSignaturesForOrganizationResponseV1()
    {
    }

    /// <summary>
    /// A null array is rejected, but an empty array is accepted and means the organization has no
    /// signatures.
    /// </summary>
    public BulkSignaturesForOrganizationResponseV1(SignatureBlobDto[] signatures)
    {
        if (signatures == null)
        {
            throw new ArgumentNullException(nameof(signatures), "[NullGuard] signatures is null.");
        }

        Signatures = signatures;
    }

    [Required]
    public SignatureBlobDto[] Signatures { get; set; } = null!;
}
