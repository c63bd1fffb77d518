using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Components;
using NorreVio.Api.Contracts.Templates;
using NorreVio.App.Client.Pages;
using NorreVio.App.Client.Services.Templates;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.App.Client.Shared;

/// <summary>
/// Drives the
/// <see cref="SearchableSelect{TItem, TValue}"/> that
/// owns the available templates. The owner passes three buckets (Personal,
/// Organization, Stock); the dropdown flattens them and groups each
/// template by the bucket it came from, personal ones first.
/// </summary>
public partial class TemplateDropdown : SafeComponentBase
{
  private Guid _value;

  [Parameter]
  [Required]
  public string Id { get; set; } = "template-selector";

  [Parameter]
  [Required]
  public IReadOnlyCollection<TemplateDto> PersonalTemplates { get; set; } = Array.Empty<TemplateDto>();

  [Parameter]
  [Required]
  public IReadOnlyCollection<TemplateDto> OrganizationTemplates { get; set; } = Array.Empty<TemplateDto>();

  [Parameter]
  [Required]
  public IReadOnlyCollection<TemplateDto> StockTemplates { get; set; } = Array.Empty<TemplateDto>();

  [Parameter]
  [Required]
  public EventCallback<Guid> ValueChanged { get; set; }

  [Parameter,
   Optional]
  public Guid Value { get => _value;
                      set {
                        if (value == _value) return;
                        _value = value;
                        ValueChanged.InvokeAsync(value);
                      }
  }

  private IReadOnlyCollection<TemplateDto> _items = [];
  private HashSet<Guid> _personalIds = [];
  private HashSet<Guid> _organizationIds = [];

  /// <summary>
  /// Membership decides the group: personal wins over organisation, and anything in neither set
  /// counts as stock.
  /// </summary>
  private string GroupFor(TemplateDto template)
  {
    if (_personalIds.Contains(template.Id)) return "Personal templates";
    if (_organizationIds.Contains(template.Id)) return "Organisational templates";
    return "Stock templates";
  }

  protected override void OnParametersSet()
  {
    base.OnParametersSet();

    var personalSorted = TemplateOrdering.Sorted(PersonalTemplates);
    var organizationSorted = TemplateOrdering.Sorted(OrganizationTemplates);
    var stockSorted = TemplateOrdering.Sorted(StockTemplates);

    // The id sets are rebuilt on each parameter update so GroupFor matches the current buckets.
    _personalIds = [.. personalSorted.Select(t => t.Id)];
    _organizationIds = [.. organizationSorted.Select(t => t.Id)];

    // Order is personal, organisation, then stock, each sorted within its bucket.
    _items = [.. personalSorted, .. organizationSorted, .. stockSorted];

    // Default to the first stock template, but only if the caller hasn’t
    // already bound a value.
    if (Value != Guid.Empty) return;
    // Setting Value here raises ValueChanged so the parent learns the default; with no stock
    // templates it stays Guid.Empty and the next update tries again.
    Value = stockSorted.FirstOrDefault()?.Id ?? Guid.Empty;
  }
}
