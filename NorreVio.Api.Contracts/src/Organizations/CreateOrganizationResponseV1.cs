/*
 * Reply to CreateOrganizationCommandV1 carrying the id assigned to the new organization.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Organizations;

public class CreateOrganizationResponseV1 : IResponse
{
    protected CreateOrganizationResponseV1() { } // serialization only

    public CreateOrganizationResponseV1(Guid id)
    {
        // No check on id here; an empty Guid is stored as given.
        Id = id;
    }

    [Required]
    [NotDefault]
    public Guid Id { get; set; }
}
