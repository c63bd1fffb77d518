/*
 * Organization page for bulk signature edits. DownloadCsv fetches all of the organization's
 * signatures, serializes them to CSV and passes the UTF-8 bytes to a JavaScript download helper.
 * UploadCsv reads a single chosen file and parses it into signature records. It sends them in one
 * bulk-update command, then goes to the member list in tile view. The organization comes from
 * OrganizationProvider, and the page re-renders when it changes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using NodaTime;
using Serilog;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Signatures;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Services.CsvConversion;
using NorreVio.Common.Routes.Client;
using NorreVio.Common.Routes.Client.Pages.Organizations.Members;
using System.ComponentModel.DataAnnotations;
using System.Text;

namespace NorreVio.App.Client.Pages.Organizations.BulkUpdates;

[Route("organizations/{organizationId:guid}/bulk-updates/upload")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public partial class Upload : SafeComponentBase
{
  [Inject] protected IApiClient ApiClient { get; set; } = default!;
  [Inject] protected IJSRuntime JSRuntime { get; set; } = default!;
  [Inject] protected IClock Clock { get; set; } = default!;
  [Inject] protected SignatureSpreadsheetCsvSerializer Serializer { get; set; } = default!;
  [Inject] protected ILogger Logger { get; set; } = default!;
  [Inject] protected NavigationManager NavigationManager { get; set; } = default!;
  [Inject] protected OrganizationProvider OrganizationProvider { get; set; } = default!;
  
  [Required] public OrganizationReadDto Organization => OrganizationProvider.Value;
  
  [Parameter]
  [Required]
  [NotDefault]
  public Guid OrganizationId { get; set; }

  protected override void OnInitialized()
  {
    base.OnInitialized();
    // The handler is detached on dispose so the provider stops re-rendering a removed page.
    DoNowThen.UndoOnDispose(
      () => OrganizationProvider.ValueChanged += OnOrganizationChanged,
      () => OrganizationProvider.ValueChanged -= OnOrganizationChanged);
  }

  private void OnOrganizationChanged(OrganizationReadDto organization) => StateHasChanged();

  private async Task DownloadCsv()
  {
    // Neither the request nor the download can be cancelled here.
    CancellationToken cancellationToken = CancellationToken.None;
    BulkSignaturesForOrganizationResponseV1 response = await ApiClient.Request(
      new BulkSignaturesForOrganizationRequestV1(Organization.Id),
      cancellationToken);

    // The organization name is used in the file name as it is.
    string filename = $"Signatures for {Organization.Name}.csv";
    string csvText = await Serializer.Serialize(response.Signatures, cancellationToken);
    byte[] csv = Encoding.UTF8.GetBytes(csvText);
    await JSRuntime.InvokeVoidAsync("FileDownloader.download", cancellationToken, "text/csv", filename, csv);
  }

  private async Task UploadCsv(InputFileChangeEventArgs e)
  {
    // Only exactly one file is imported; zero or several files are logged and ignored, and the
    // user sees no message.
    if (e.FileCount == 0)
    {
      Log.Debug("No files selected. Not importing.");
      return;
    }
        
    if (e.FileCount > 1)
    {
      Log.Warning("More that one ({FileCount}) files selected. Not importing.", e.FileCount);
      return;
    }

    CancellationToken cancellationToken = CancellationToken.None;

    // OpenReadStream throws once the file passes 512000 bytes, so an oversized file stops the
    // import before parsing.
    await using Stream fileStream = e.File.OpenReadStream(maxAllowedSize: 512000); // 500 KB

    using StreamReader reader = new(fileStream);
    // The whole file is held in memory as text; the size limit above bounds it.
    string text = await reader.ReadToEndAsync();

    SignatureBlobDto[] signatures;
    try
    {
      signatures = await Serializer.Deserialize<SignatureBlobDto>(text, cancellationToken);
      Logger.Debug("Read {SignatureCount} signatures from CSV", signatures.Length);
    }
    catch (Exception ex)
    {
      Logger.Warning(ex, "CSV parsing failed");
      // Rethrown after logging, so the bulk-update command is never sent with a partial or failed
      // parse.
      throw;
    }

    // All parsed rows go to the server in a single command for this organization.
    BulkUpdateSignaturesForOrganizationCommandV1 command = new (Organization.Id, signatures);
    await ApiClient.Do(command, cancellationToken);
    Logger.Information("Bulk update completed.");
    // Navigation happens only after the command succeeds. If the command throws, the user stays on
    // this page.
    NavigationManager.NavigateTo(new ListRoute(OrganizationId, ListRoute.ViewModes.Tile).RelativeUri.ToString());
  }
}
