using System.ComponentModel.DataAnnotations;
using NodaTime;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Templates;

/// <summary>
/// A template that may be limited to a window between NotBefore and NotAfter.
/// </summary>
public class StockTemplateDto : TemplateDto
{
    protected StockTemplateDto()
    {
    }

    public StockTemplateDto(
        Guid id,
        string name,
        string description,
        string html,
        Instant? notBefore = null,
        Instant? notAfter = null)
        : base(id, name, description, html)
    {
        // Sets the same members again as the base constructor, but here null name, description or
        // html throw.
        Id = id;
        Name = name ?? throw new ArgumentNullException(nameof(name));
        Description = description ?? throw new ArgumentNullException(nameof(description));
        Html = html ?? throw new ArgumentNullException(nameof(html));
        NotBefore = notBefore;
        NotAfter = notAfter;
    }

    /// <summary>
    /// The instant from which this template may be used. When null, the template is usable immediately.
    /// Inclusive; set after the current instant to defer availability.
    /// </summary>
    [Optional]
    public Instant? NotBefore { get; set; }

    /// <summary>
    /// The instant after which this template may no longer be used. When null, there is no expiry.
    /// Inclusive; set at or after the current instant to be usable right away and before it to expire.
    /// </summary>
    [Optional]
    public Instant? NotAfter { get; set; }

    /// <summary>
    /// Reports where the instant falls against this template's window.
    /// </summary>
    public TemplateWindowStatus WindowStatus(Instant instant) =>
        TemplateAvailability.WindowStatus(NotBefore, NotAfter, instant);

    /// <summary>
    /// Applies the window and the settings; see TemplateAvailability.IsAvailableAt.
    /// </summary>
    public bool IsAvailableAt(Instant instant, TemplateAvailabilitySettings settings) =>
        TemplateAvailability.IsAvailableAt(NotBefore, NotAfter, instant, settings);
}
