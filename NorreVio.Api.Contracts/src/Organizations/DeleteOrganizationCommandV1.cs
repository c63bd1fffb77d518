/*
 * Asks to delete one organization, named only by its id; no other data is sent.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Organizations;

public class DeleteOrganizationCommandV1 :
    ICommand<DeleteOrganizationCommandV1, DeleteOrganizationResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// Deletion goes through POST to a route ending in delete rather than through the HTTP DELETE
    /// verb, as the field below shows.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/delete/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected DeleteOrganizationCommandV1() { } // serialization only

    public DeleteOrganizationCommandV1(
        Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
