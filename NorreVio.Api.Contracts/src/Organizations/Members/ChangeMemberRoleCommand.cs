/*
 * Defines the command that sets the role of one member, named by organization and person ids, and
 * its empty reply; it implements both IRegardingOrganization and IRegardingPerson.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Members;

public class ChangeMemberRoleCommandV1
    : ICommand<ChangeMemberRoleCommandV1, ChangeMemberRoleResponseV1>,
        IRegardingOrganization,
        IRegardingPerson
{
    /// <summary>
    /// Both ids appear in the path, matching the OrganizationId and PersonId properties.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/members/{personId}/change-role/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected ChangeMemberRoleCommandV1()
    {
    } // Deserialization

    public ChangeMemberRoleCommandV1(
        Guid organizationId,
        Guid personId,
        OrganizationMembershipRole role
    )
    {
        OrganizationId = organizationId;
        PersonId = personId;
        Role = role;
    }

    /// <summary>
    /// Required never fails for an enum, which is a value type, so any OrganizationMembershipRole
    /// value passes this check, including one outside its named members.
    /// </summary>
    [Required]
    public OrganizationMembershipRole Role { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }

    [Required, NotDefault]
    public Guid PersonId { get; set; }
}

public class ChangeMemberRoleResponseV1 : IResponse
{
    public ChangeMemberRoleResponseV1()
    {
    } // Deserialization
}
