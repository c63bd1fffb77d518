/*
 * Reply listing pending invitations as an array of InvitationReadDto.
 */
using NorreVio.Api.Contracts.Organizations.Invitations;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Invitations;

public class PendingInvitationsResponseV1 :
    IResponse
{
    protected PendingInvitationsResponseV1() { } // serialization only

    public PendingInvitationsResponseV1(InvitationReadDto[] invitations)
    {
        // Required rejects only null for an array, so a zero-length array passes validation.
        NullGuard.NotNull(invitations, nameof(invitations));

        Invitations = invitations;
    }

    [Required]
    public InvitationReadDto[] Invitations { get; set; }
}
