/*
 * Answers the payment-method check with a single boolean flag.
 */
namespace NorreVio.Api.Contracts.Organizations.Payments;

public class HasValidPaymentMethodResponseV1 : IResponse
{
    protected HasValidPaymentMethodResponseV1()
    {
    }

    public HasValidPaymentMethodResponseV1(bool hasValidPaymentMethod)
    {
        HasValidPaymentMethod = hasValidPaymentMethod;
    }

    /// <summary>
    /// Defaults to false when the protected constructor is used and nothing sets it.
    /// </summary>
    [Required]
    public bool HasValidPaymentMethod { get; set; }
}
