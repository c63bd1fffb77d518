/*
 * Requests creation of a new organization from an OrganizationCreateDto plus a default template
 * id; the reply carries the new organization's id.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Organizations;

public class CreateOrganizationCommandV1 :
    ICommand<CreateOrganizationCommandV1, CreateOrganizationResponseV1>
{
    public const string RouteTemplate = "api/organizations/create/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected CreateOrganizationCommandV1() { } // serialization only

    public CreateOrganizationCommandV1(
        OrganizationCreateDto organization,
        Guid defaultTemplateId)
    {
        NullGuard.NotNull(organization, nameof(organization));

        Organization = organization;
        DefaultTemplateId = defaultTemplateId;
    }

    [Required]
    public OrganizationCreateDto Organization { get; set; }

    /// <summary>
    /// Required alone never fails on a non-nullable Guid, because the value is never null;
    /// Guid.Empty passes it, leaving any check of the value itself to NotDefault.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid DefaultTemplateId { get; set; }
}
