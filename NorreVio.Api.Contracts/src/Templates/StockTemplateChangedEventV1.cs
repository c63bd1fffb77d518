/*
 * Event carrying a stock template. It implements IRegardingEveryone and exposes no person or
 * organization id.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Templates;

public class StockTemplateChangedEventV1 : IEvent, IRegardingEveryone
{
    protected StockTemplateChangedEventV1()
    {
    }

    public StockTemplateChangedEventV1(StockTemplateDto template)
    {
        Template = template ?? throw new ArgumentNullException(nameof(template));
    }

    [Required]
    public StockTemplateDto Template { get; set; }
}
