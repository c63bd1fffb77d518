/*
 * Command to attach a payment method to an organization; its route is POSTed with the organization
 * id filled in, and the payment method id is carried as a property.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Payments;

public class AttachPaymentMethodCommandV1 :
    ICommand<AttachPaymentMethodCommandV1, AttachPaymentMethodResponseV1>,
    IRegardingOrganization
{
    /// <summary>
    /// The {organizationId} placeholder corresponds to the OrganizationId property; the payment
    /// method id has no placeholder in the route.
    /// </summary>
    public const string RouteTemplate = "api/organizations/{organizationId}/payments/payment-methods/attach/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected AttachPaymentMethodCommandV1()
    {
    }

    /// <summary>
    /// Only the payment method id is null-checked; an empty string and Guid.Empty are both accepted
    /// here.
    /// </summary>
    public AttachPaymentMethodCommandV1(string stripePaymentMethodId, Guid organizationId)
    {
        if (stripePaymentMethodId == null)
        {
            throw new ArgumentNullException(nameof(stripePaymentMethodId), "[NullGuard] stripePaymentMethodId is null.");
        }

        StripePaymentMethodId = stripePaymentMethodId;
        OrganizationId = organizationId;
    }

    [Required]
    public string StripePaymentMethodId { get; set; } = null!;

    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }
}
