/*
 * Empty acknowledgement of the attach command; it carries no data.
 */
namespace NorreVio.Api.Contracts.Organizations.Payments;

public class AttachPaymentMethodResponseV1 : IResponse
{
}
