/*
 * Empty acknowledgement of the apply-to-all command; it carries no data.
 */
namespace NorreVio.Api.Contracts.Organizations.Templates;

public class ApplyTemplateToAllSignaturesResponseV1 : IResponse
{
}
