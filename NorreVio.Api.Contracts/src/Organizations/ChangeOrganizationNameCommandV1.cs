/*
 * Asks to rename an existing organization, identified by the id that fills the route's
 * organizationId placeholder; success returns an empty ChangeOrganizationNameResponseV1.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Organizations;

public class ChangeOrganizationNameCommandV1 :
    ICommand<ChangeOrganizationNameCommandV1, ChangeOrganizationNameResponseV1>,
    IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/change-name/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected ChangeOrganizationNameCommandV1() { } // serialization only

    public ChangeOrganizationNameCommandV1(
        Guid organizationId,
        string name)
    {
        NullGuard.NotNull(name, nameof(name));

        OrganizationId = organizationId;
        Name = name;
    }

    /// <summary>
    /// Required rejects null, empty and whitespace-only strings by default, so a name of three
    /// spaces fails validation even though it is not null.
    /// </summary>
    [Required]
    public string Name { get; set; }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
