/*
 * Returns stock templates together with availability settings that can be passed to
 * StockTemplateDto.IsAvailableAt to decide which templates to show.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Templates;

public class FetchStockTemplatesResponseV1 : IResponse
{
    protected FetchStockTemplatesResponseV1()
    {
    }

    /// <summary>
    /// Throws if either argument is null. TemplateAvailabilitySettings.Off() supplies a value with
    /// both flags false.
    /// </summary>
    public FetchStockTemplatesResponseV1(StockTemplateDto[] templates, TemplateAvailabilitySettings availability)
    {
        Templates = templates ?? throw new ArgumentNullException(nameof(templates));
        Availability = availability ?? throw new ArgumentNullException(nameof(availability));
    }

    [Required]
    public StockTemplateDto[] Templates { get; set; }

    [Required]
    public TemplateAvailabilitySettings Availability { get; set; }
}
