/*
 * Describes one person's membership in one organization: its own id, both linked ids and the role
 * held.
 */
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Organizations;

public class OrganizationMembershipDto
{
    protected OrganizationMembershipDto() { } // serialization only

    public OrganizationMembershipDto(
        Guid id,
        Guid organizationId,
        Guid personId,
        OrganizationMembershipRole role)
    {
        Id = id;
        OrganizationId = organizationId;
        PersonId = personId;
        Role = role;
    }

    [Required]
    [NotDefault]
    public Guid Id { get; set; }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    [Required]
    [NotDefault]
    public Guid PersonId { get; set; }

    /// <summary>
    /// Required never fails on a non-nullable enum, so any numeric value passes this check,
    /// including values the enum does not define.
    /// </summary>
    [Required]
    public OrganizationMembershipRole Role { get; set; }
}
