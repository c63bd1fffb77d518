/*
 * Defines the GET query for all memberships of one organization and the reply that lists them. The
 * element type is the qualified Person.Organizations.OrganizationMembershipDto, which
 * OrganizationMembershipChangedEventV1 also carries.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Members;

public class FetchOrganizationMembershipsRequestV1
    : IRequest<FetchOrganizationMembershipsRequestV1, FetchOrganizationMembershipsResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/members/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected FetchOrganizationMembershipsRequestV1()
    {
    } // Deserialization

    public FetchOrganizationMembershipsRequestV1(Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class FetchOrganizationMembershipsResponseV1 : IResponse
{
    protected FetchOrganizationMembershipsResponseV1()
    {
    } // Deserialization

    public FetchOrganizationMembershipsResponseV1(
        Person.Organizations.OrganizationMembershipDto[] memberships
    )
    {
        // A null array is rejected, while an empty one is accepted and means no memberships. The
        // array is kept by reference, not copied, so changes the caller makes afterwards show in
        // Memberships.
        if (memberships == null)
            throw new ArgumentNullException(nameof(memberships), "[NullGuard] memberships is null.");

        Memberships = memberships;
    }

    [Required]
    public Person.Organizations.OrganizationMembershipDto[] Memberships { get; set; }
}
