/*
 * Two-way binds a selected signature id. A string wrapper parses values from markup into
 * SignatureId, and the SignatureId setter notifies the parent. When no id is set, setting
 * parameters falls back to the first listed signature.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Components;
using NorreVio.App.Client.Pages;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.App.Client.Shared;

public partial class SignatureSelector : SafeComponentBase
{
  private Guid _signatureId;

  [Parameter,
   Optional]
  public Guid SignatureId { get => _signatureId;
                            set {
                              // Equal values return early, so setting the same id again raises no
                              // SignatureIdChanged.
                              if (value == _signatureId) return;
                              _signatureId = value;
                              SignatureIdChanged.InvokeAsync(value);
                            }
  }

  [Parameter,
   Required]
  public EventCallback<Guid> SignatureIdChanged { get; set; }

  [Parameter,
   Required]
  public IReadOnlyCollection<SignatureReadDto> Signatures { get; set; } = [];

  protected string SignatureIdTypeConversionWrapper {
    get => SignatureId.ToString();
    set {
      // Unparseable strings are ignored and the current id stays.
      if (Guid.TryParse(value, out var id))
      {
        SignatureId = id;
      }
    }
  }

  [Parameter,
   Required]
  public string Id { get; set; } = "signature-selector";

  protected override void OnParametersSet()
  {
    base.OnParametersSet();

    if (SignatureId == Guid.Empty)
    {
      // With an empty Signatures list, FirstOrDefault gives Guid.Empty, which the setter ignores
      // as unchanged.
      SignatureId = Signatures.Select(s => s.Id).FirstOrDefault();
    }
  }
}
