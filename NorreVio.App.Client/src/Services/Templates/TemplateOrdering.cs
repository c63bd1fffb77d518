using System.Linq;
using System.Collections.Generic;
using NodaTime;
using NorreVio.Api.Contracts.Templates;

namespace NorreVio.App.Client.Services.Templates;

/// <summary>
/// How to order and filter the templates of a person.
/// </summary>
public static class TemplateOrdering
{
    /// <summary>
    /// By name (case insensitive), ties broken by the id.
    /// </summary>
    public static IReadOnlyCollection<T> Sorted<T>(this IEnumerable<T> templates)
        where T : TemplateDto
    {
        // Sorting depends on the current culture, so order can differ between browsers; the id
        // keeps ties stable between renders.
        return templates
            .OrderBy(t => t.Name, System.StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(t => t.Id)
            .ToArray();
    }

    /// <summary>
    /// The stock templates available at the given instant with the given settings,
    /// plus the template with the id <paramref name="alsoIncludeTemplateId"/>.
    /// </summary>
    public static IReadOnlyCollection<StockTemplateDto> AvailableAt(
        this IEnumerable<StockTemplateDto> templates,
        Instant instant,
        TemplateAvailabilitySettings settings,
        System.Guid alsoIncludeTemplateId = default)
    {
        return templates
            .Where(t => t.Id == alsoIncludeTemplateId || t.IsAvailableAt(instant, settings))
            .ToArray();
    }

    /// <summary>
    /// The window status of a template that is available although its window is not open;
    /// otherwise <c>null</c>.
    /// </summary>
    public static TemplateWindowStatus? OutsideItsWindowButAvailable(
        this StockTemplateDto template,
        Instant instant,
        TemplateAvailabilitySettings settings)
    {
        var windowStatus = template.WindowStatus(instant);

        // Open windows yield null even when the template is available, so callers only flag the
        // unusual case.
        if (windowStatus == TemplateWindowStatus.Current)
        {
            return null;
        }

        // Closed and unavailable also yields null; only "available although not open" returns a
        // status.
        if (!template.IsAvailableAt(instant, settings))
        {
            return null;
        }

        return windowStatus;
    }

    /// <summary>
    /// All templates but the one with the given id.
    /// </summary>
    public static IReadOnlyCollection<T> Excluding<T>(this IEnumerable<T> templates, System.Guid templateId)
        where T : TemplateDto
    {
        return templates.Where(t => t.Id != templateId).ToArray();
    }
}
