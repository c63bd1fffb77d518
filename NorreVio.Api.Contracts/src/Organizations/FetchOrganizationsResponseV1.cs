/*
 * Holds the organization array returned for the listing request, so callers receive every
 * organization as one array.
 */
namespace NorreVio.Api.Contracts.Organizations;

public class FetchOrganizationsResponseV1 : IResponse
{
    /// <summary>
    /// Rejects a null array but accepts an empty one, so "no organizations" arrives as a
    /// zero-length array.
    /// </summary>
    public FetchOrganizationsResponseV1(OrganizationReadDto[] organizations)
    {
        if (organizations == null)
        {
            throw new ArgumentNullException(nameof(organizations), "[NullGuard] organizations is null.");
        }

        Organizations = organizations;
    }

    /// <summary>
    /// Leaves Organizations null until a serializer or subclass fills it.
    /// </summary>
    protected FetchOrganizationsResponseV1()
    {
    }

    [Required]
    public OrganizationReadDto[] Organizations { get; set; } = null!;
}
