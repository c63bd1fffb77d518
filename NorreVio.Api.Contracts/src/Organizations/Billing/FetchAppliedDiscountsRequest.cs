/*
 * Defines a GET query for the discounts applied to one organization, and the reply that lists them
 * as strings. The request carries only the organization id, which the route template also names.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Billing;

public class FetchAppliedDiscountsRequestV1
    : IRequest<FetchAppliedDiscountsRequestV1, FetchAppliedDiscountsResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/billing/discounts/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected FetchAppliedDiscountsRequestV1()
    {
    } // Deserialization

    public FetchAppliedDiscountsRequestV1(Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class FetchAppliedDiscountsResponseV1 : IResponse
{
    [Required]
    public string[] Discounts { get; set; } = [];

    protected FetchAppliedDiscountsResponseV1()
    {
    } // Deserialization
}
