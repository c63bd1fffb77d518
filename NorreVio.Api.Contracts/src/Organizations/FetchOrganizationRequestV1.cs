/*
 * Reads one organization by id with a GET; the reply wraps an OrganizationReadDto.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Organizations;

public class FetchOrganizationRequestV1 :
    IRequest<FetchOrganizationRequestV1, FetchOrganizationResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// The organizationId placeholder matches the OrganizationId property apart from the case of
    /// its first letter, and the route has no action segment, only the version.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected FetchOrganizationRequestV1() { } // serialization only

    public FetchOrganizationRequestV1(
        Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
