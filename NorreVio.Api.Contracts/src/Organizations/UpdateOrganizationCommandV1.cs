/*
 * Command that sends an organization's updated fields, with the route's organization id taken from
 * those fields.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations;

public class UpdateOrganizationCommandV1 :
    ICommand<UpdateOrganizationCommandV1, UpdateOrganizationResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// The {organizationId} placeholder is filled from OrganizationId, not from Organization.Id
    /// directly.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/update/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected UpdateOrganizationCommandV1()
    {
    }

    public UpdateOrganizationCommandV1(OrganizationUpdateDto organization)
    {
        if (organization == null)
        {
            throw new ArgumentNullException(nameof(organization), "[NullGuard] organization is null.");
        }

        Organization = organization;
        // Copied once at construction; changing Organization.Id afterwards leaves OrganizationId
        // unchanged, so the two can differ.
        OrganizationId = organization.Id;
    }

    [Required]
    public OrganizationUpdateDto Organization { get; set; } = null!;

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
