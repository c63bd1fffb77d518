/*
 * Defines the request and empty reply for applying a promotion code to one organization's billing.
 * The caller builds ApplyDiscountCommandV1 from the organization id and the code, sends it to
 * RouteTemplate with HttpMethod, and gets back ApplyDiscountResponseV1, which carries no data.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Billing;

public class ApplyDiscountCommandV1
    : ICommand<ApplyDiscountCommandV1, ApplyDiscountResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/billing/apply-discount/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected ApplyDiscountCommandV1()
    {
    } // Deserialization

    public ApplyDiscountCommandV1(Guid organizationId, string promotionCode)
    {
        // Only null is rejected here, so an empty code gets past the constructor; the Required
        // attribute rejects empty or whitespace-only strings when the object is validated.
        if (promotionCode == null)
            throw new ArgumentNullException(nameof(promotionCode), "[NullGuard] promotionCode is null.");

        OrganizationId = organizationId;
        PromotionCode = promotionCode;
    }

    [Required]
    public string PromotionCode { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class ApplyDiscountResponseV1 : IResponse
{
    public ApplyDiscountResponseV1()
    {
    } // Deserialization
}
