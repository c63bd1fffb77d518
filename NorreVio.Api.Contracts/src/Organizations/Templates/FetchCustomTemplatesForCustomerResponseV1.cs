/*
 * Returns an organization's custom templates as an array.
 */
namespace NorreVio.Api.Contracts.Organizations.Templates;

public class FetchCustomTemplatesForCustomerResponseV1 : IResponse
{
    protected FetchCustomTemplatesForCustomerResponseV1()
    {
    }

    /// <summary>
    /// A null array is rejected, while an empty array means the organization has no custom
    /// templates.
    /// </summary>
    public FetchCustomTemplatesForCustomerResponseV1(CustomTemplateDto[] templates)
    {
        if (templates == null)
        {
            throw new ArgumentNullException(nameof(templates), "[NullGuard] templates is null.");
        }

        Templates = templates;
    }

    [Required]
    public CustomTemplateDto[] Templates { get; set; } = null!;
}
