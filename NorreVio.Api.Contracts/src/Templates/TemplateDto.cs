/*
 * Abstract base for templates, holding an id, name, description and HTML, plus a fixed render
 * width shared by all of them.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Templates;

public abstract class TemplateDto
{
    /// <summary>
    /// The width, in pixels, at which templates are rendered.
    /// </summary>
    public const int RenderWidth = 576;

    protected TemplateDto()
    {
    }

    /// <summary>
    /// Stores the values without null checks, leaving Guid.Empty and null strings to validation.
    /// </summary>
    protected TemplateDto(
        Guid id,
        string name,
        string description,
        string html)
    {
        Id = id;
        Name = name;
        Description = description;
        Html = html;
    }

    /// <summary>
    /// NotDefault rejects Guid.Empty.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid Id { get; set; }

    [Required]
    public string Name { get; set; }

    [Required]
    public string Description { get; set; }

    [Required]
    public string Html { get; set; }
}
