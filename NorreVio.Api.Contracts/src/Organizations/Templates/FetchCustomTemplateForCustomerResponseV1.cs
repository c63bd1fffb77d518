/*
 * Wraps the single custom template returned by the fetch request.
 */
namespace NorreVio.Api.Contracts.Organizations.Templates;

public class FetchCustomTemplateForCustomerResponseV1 : IResponse
{
    protected FetchCustomTemplateForCustomerResponseV1()
    {
    }

    /// <summary>
    /// Rejects null, so a successful response always has a template object.
    /// </summary>
    public FetchCustomTemplateForCustomerResponseV1(CustomTemplateDto template)
    {
        if (template == null)
        {
            throw new ArgumentNullException(nameof(template), "[NullGuard] template is null.");
        }

        Template = template;
    }

    [Required]
    public CustomTemplateDto Template { get; set; } = null!;
}
