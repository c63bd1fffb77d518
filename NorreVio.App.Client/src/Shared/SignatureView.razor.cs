/*
 * Shows a signature image and makes the browser fetch it again by bumping a counter in the image
 * URL. The counter is bumped on init, on each parameter set, and when a SignalR render event for
 * this signature arrives. The subscription is undone on dispose.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using NorreVio.App.Client.Infrastructure.Messaging;
using NorreVio.App.Client.Pages;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.App.Client.Shared;

public partial class SignatureView : SafeComponentBase, IObserveEvent<SignatureRenderedEventV1>
{
  [Inject]
  protected SignalRMessagePump SignalRMessagePump { get; set; }

  [Parameter,
   Required]
  public SignatureReadDto Signature { get; set; }

  /// <summary>
  /// A random start makes the first URL differ between instances.
  /// </summary>
  private int _cacheBustingSuffix = new System.Random().Next();

  private string ImgSrc => $"{Signature.Src}?cb={_cacheBustingSuffix}";

  /// <summary>
  /// Re-render the image when a
  /// <see cref="SignatureRenderedEventV1"/> for this signature arrives through SignalR.
  /// </summary>
  public async Task Apply(SignatureRenderedEventV1 e, CancellationToken cancellationToken)
  {
    // Events for other signatures are ignored.
    if (e.SignatureId != Signature.Id) return;

    await Task.CompletedTask;
    BumpCache();
  }

  protected override void OnInitialized()
  {
    base.OnInitialized();

    DoNowThen.UndoOnDispose(
      () => SignalRMessagePump.Subscribe(this),
      () => SignalRMessagePump.Unsubscribe(this));

    BumpCache();
  }

  protected override void OnParametersSet()
  {
    base.OnParametersSet();
    BumpCache();
  }

  private void BumpCache()
  {
    Interlocked.Increment(ref _cacheBustingSuffix);
    // InvokeAsync runs the re-render on the component's dispatcher, since Apply is called by the
    // message pump.
    _ = InvokeAsync(StateHasChanged);
  }
}
