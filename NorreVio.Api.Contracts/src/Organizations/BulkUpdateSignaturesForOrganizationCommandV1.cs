/*
 * Describes a POST that updates many signatures under one organization at once; the generic
 * arguments pair it with UpdateSignaturesResponseV1.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Organizations;

public class BulkUpdateSignaturesForOrganizationCommandV1 :
    ICommand<BulkUpdateSignaturesForOrganizationCommandV1, UpdateSignaturesResponseV1>,
    IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/signatures/bulk-update/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected BulkUpdateSignaturesForOrganizationCommandV1() { } // serialization only

    public BulkUpdateSignaturesForOrganizationCommandV1(Guid organizationId, SignatureBlobDto[] signatures)
    {
        // The array goes through NullGuard before it is stored, while the organization id is not
        // checked here and is covered only by the NotDefault marking below.
        NullGuard.NotNull(signatures, nameof(signatures));

        OrganizationId = organizationId;
        Signatures = signatures;
    }

    /// <summary>
    /// The size range is declared as 1 to int.MaxValue, so by its bounds an empty array falls
    /// outside it.
    /// </summary>
    [Required]
    [CollectionSizeRange(1, int.MaxValue)]
    public SignatureBlobDto[] Signatures { get; set; }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
