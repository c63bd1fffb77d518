/*
 * Reply to FetchOrganizationRequestV1 holding the organization's read view.
 */
using NorreVio.Api.Contracts.Validation;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Organizations;

public class FetchOrganizationResponseV1 : IResponse
{
    protected FetchOrganizationResponseV1() { } // serialization only

    public FetchOrganizationResponseV1(OrganizationReadDto organization)
    {
        // Only this constructor guards against null; the protected one leaves Organization null
        // until a serializer assigns it.
        NullGuard.NotNull(organization, nameof(organization));

        Organization = organization;
    }

    [Required]
    public OrganizationReadDto Organization { get; set; }
}
