/*
 * Defines the command to leave an organization, and its empty reply. It carries only the
 * organization id and no person id, so the member concerned is not named in the payload.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Members;

public class LeaveOrganizationCommandV1
    : ICommand<LeaveOrganizationCommandV1, LeaveOrganizationResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/members/leave/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected LeaveOrganizationCommandV1()
    {
    } // Deserialization

    public LeaveOrganizationCommandV1(
        Guid organizationId
    )
    {
        OrganizationId = organizationId;
    }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class LeaveOrganizationResponseV1 : IResponse
{
    /// <summary>
    /// Public, unlike the protected constructors on replies that carry data, so this empty reply
    /// can be created directly.
    /// </summary>
    public LeaveOrganizationResponseV1()
    {
    } // Deserialization
}
