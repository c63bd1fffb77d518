/*
 * Defines the command that removes one domain name, given by its id, from an organization, and its
 * empty reply. Only the organization id appears in the route template.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.DomainNames;

public class DeleteDomainNameCommandV1
    : ICommand<DeleteDomainNameCommandV1, DeleteDomainNameResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/domain-names/delete/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected DeleteDomainNameCommandV1()
    {
    } // Deserialization

    /// <summary>
    /// Both parameters are Guids, so swapping organizationId and domainNameId still compiles; the
    /// organization id has to come first.
    /// </summary>
    public DeleteDomainNameCommandV1(
        Guid organizationId,
        Guid domainNameId
    )
    {
        OrganizationId = organizationId;
        DomainNameId = domainNameId;
    }

    [Required, NotDefault]
    public Guid DomainNameId { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class DeleteDomainNameResponseV1 : IResponse
{
    public DeleteDomainNameResponseV1()
    {
    } // Deserialization
}
