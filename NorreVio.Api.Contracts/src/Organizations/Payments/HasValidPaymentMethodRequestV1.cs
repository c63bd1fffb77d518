/*
 * Query that asks whether an organization has a valid payment method; it is sent as a GET with
 * only the organization id in the route.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Payments;

public class HasValidPaymentMethodRequestV1 :
    IRequest<HasValidPaymentMethodRequestV1, HasValidPaymentMethodResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// The single {organizationId} placeholder is all this request needs, since it has no other
    /// properties.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/payments/payment-methods/has-valid/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Get;

    protected HasValidPaymentMethodRequestV1()
    {
    }

    public HasValidPaymentMethodRequestV1(Guid organizationId)
    {
        OrganizationId = organizationId;
    }

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
