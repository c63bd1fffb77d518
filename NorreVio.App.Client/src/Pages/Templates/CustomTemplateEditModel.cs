/*
 * Form model exposing a template's Name, Description and Html as required fields, built over
 * either a create command or an existing custom template DTO, with values passed through
 * WrappedEditModel's Get and Set.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.App.Client.Infrastructure.Forms;

namespace NorreVio.App.Client.Pages.Templates;

public class CustomTemplateEditModel : WrappedEditModel
{
    public CustomTemplateEditModel(CreateCustomTemplateCommandV1 command) : base(command)
    {
    }

    public CustomTemplateEditModel(CustomTemplateDto dto) : base(dto)
    {
    }

    [Required] public string Name { get => Get<string>(); set => Set(value); }
    [Required] public string Description { get => Get<string>(); set => Set(value); }
    [Required] public string Html { get => Get<string>(); set => Set(value); }
}
