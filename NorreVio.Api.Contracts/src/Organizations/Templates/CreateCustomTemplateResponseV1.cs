/*
 * Carries the id of the newly created custom template.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class CreateCustomTemplateResponseV1 : IResponse
{
    protected CreateCustomTemplateResponseV1()
    {
    }

    public CreateCustomTemplateResponseV1(Guid templateId)
    {
        TemplateId = templateId;
    }

    [Required]
    [NotDefault]
    public Guid TemplateId { get; set; }
}
