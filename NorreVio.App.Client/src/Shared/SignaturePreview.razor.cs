using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NorreVio.App.Client.Infrastructure;
using NorreVio.App.Client.Pages;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Services;
using NorreVio.Common.Configuration;
using NorreVio.Common.SignatureHtmlGeneration;

namespace NorreVio.App.Client.Shared;

public partial class SignaturePreview : SafeComponentBase
{
  private const int InitialTemplateHeight = 100;

  private ElementReference _frame;

  [Inject]
  protected ISignatureHtmlGenerator SignatureHtmlGenerator { get; set; }

  [Inject]
  protected ScreenDimensions ScreenDimensions { get; set; }

  [Inject]
  protected AppEndpointConfiguration AppEndpoint { get; set; }

  [Parameter,
   Required]
  public IDictionary<string, string> Fields { get; set; }

  [Parameter,
   Required]
  public string TemplateHtml { get; set; }

  [Inject]
  protected IJSRuntime JsRuntime { get; set; }

  // Signatures are rendered at a fixed 576px width; ScaleFactor shrinks the
  // visual on narrower screens (or when <see cref="Scale"/> is set explicitly).
  private static int TemplateWidth => TemplateDto.RenderWidth;

  // Starting value before the iframe’s content height is measured;
  // OnFrameLoaded replaces it with the real number.
  private int _templateHeight = InitialTemplateHeight;
  private int TemplateHeight => _templateHeight;

  // Once the iframe has loaded, read its content height back via JS and
  // re-render so Height is sized to fit.
  private async Task OnFrameLoaded()
  {
    // The iframe element is passed to script, which returns its content height; this runs on every
    // load, including after srcdoc changes.
    int reported = await JsRuntime.InvokeAsync<int>("SignaturePreview.measureContentHeight", _frame);
    // A zero or negative height (e.g. empty srcdoc) falls back to the initial 100px so the preview
    // never collapses.
    int next = reported > 0 ? reported : InitialTemplateHeight;
    // Skipping an unchanged height avoids a re-render that would reload the iframe and loop.
    if (next == _templateHeight) return;
    _templateHeight = next;
    StateHasChanged();
  }

  // Explicit scale for the preview. Without it a per-breakpoint default
  // based on the viewport width is used:
  //   - <376px:  0.5
  //   - <415px:  0.66
  //   - >=415px: 1
  [Parameter,
   Optional]
  public double? Scale { get; set; }

  private double ScaleFactor => Scale ?? (ScreenDimensions.Dimensions.Width switch
  {
    <= 375 => 0.5,
    <= 414 => 0.66,
    _ => 1.0
  });

  /// <summary>
  /// Invariant culture keeps the decimal point in the CSS value; a comma would make the transform
  /// invalid.
  /// </summary>
  private string ScaleFactorCss => ScaleFactor.ToString(CultureInfo.InvariantCulture);

  /// <summary>
  /// Without an explicit scale the frame is enlarged by 1/ScaleFactor so the scaled result fills
  /// the wrapper: at 0.5, 576 becomes a 1152px-wide frame.
  /// </summary>
  private int FrameWidth => Scale.HasValue ? TemplateWidth : (int)(TemplateWidth / ScaleFactor);
  private int FrameHeight => Scale.HasValue ? TemplateHeight : (int)(TemplateHeight / ScaleFactor);

  /// <summary>
  /// Wrapper height is the scaled content height, e.g. 300px at 0.66 gives 198px.
  /// </summary>
  private int Height => (int)(TemplateHeight * ScaleFactor);

  // With an explicit scale the wrapper is narrowed to the scaled width.
  private string WidthStyle => Scale.HasValue
    ? $"width: {(int)(TemplateWidth * ScaleFactor)}px;"
    : string.Empty;

  /// <summary>
  /// Builds the srcdoc for the preview iframe.
  /// </summary>
  private string PreviewHtml =>
    TemplateHtml is null
      ? string.Empty
      : Fields is null
        ? string.Empty
        : SignatureHtmlGenerator.Generate(
            TemplateHtml,
            PlaceholderMonsters.WithPlaceholderPicture(Fields, PlaceholderPictureUrl, UsePlaceholderPicture));

  // One placeholder picture per preview instance, so a user sees their signature
  // with a consistent (but not their-own) headshot.
  [Parameter,
   Optional]
  public bool UsePlaceholderPicture { get; set; } = true;

  /// <summary>
  /// Picked once and cached, so re-renders keep the same picture.
  /// </summary>
  private string PlaceholderPictureUrl => _placeholderPictureUrl ??= PlaceholderMonsters.RandomUrl(AppEndpoint.Endpoint.ToString(), Random.Shared);
  private string _placeholderPictureUrl;

  protected override void OnInitialized()
  {
    base.OnInitialized();

    // Subscribing here and unsubscribing on dispose stops the screen service from holding this
    // component after it is removed.
    DoNowThen.UndoOnDispose(
      () => ScreenDimensions.DimensionsChanged += OnScreenDimensionsChanged,
      () => ScreenDimensions.DimensionsChanged -= OnScreenDimensionsChanged);
  }

  private void OnScreenDimensionsChanged(Size dimensions)
  {
    // Re-render so ScaleFactor's breakpoint switch applies to the new size.
    _ = InvokeAsync(StateHasChanged);
  }
}
