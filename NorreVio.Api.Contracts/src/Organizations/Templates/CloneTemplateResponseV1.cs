/*
 * Carries the id assigned to the cloned template.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class CloneTemplateResponseV1 : IResponse
{
    protected CloneTemplateResponseV1()
    {
    }

    public CloneTemplateResponseV1(Guid templateId)
    {
        TemplateId = templateId;
    }

    [Required]
    [NotDefault]
    public Guid TemplateId { get; set; }
}
