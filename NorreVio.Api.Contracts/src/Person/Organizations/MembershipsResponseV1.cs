/*
 * Reply carrying an array of OrganizationMembershipDto, one per membership returned.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Organizations;

public class MembershipsResponseV1 :
    IResponse
{
    protected MembershipsResponseV1() { } // serialization only

    public MembershipsResponseV1(OrganizationMembershipDto[] memberships)
    {
        NullGuard.NotNull(memberships, nameof(memberships));

        Memberships = memberships;
    }

    /// <summary>
    /// Required rejects only null here, so an empty array is a valid reply.
    /// </summary>
    [Required]
    public OrganizationMembershipDto[] Memberships { get; set; }
}
