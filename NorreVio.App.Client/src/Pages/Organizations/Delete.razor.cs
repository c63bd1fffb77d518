/*
 * Blazor page that lets a user permanently delete an organization after typing a confirmation text
 * derived from its name. The organization comes from the injected OrganizationProvider, not the
 * route parameter, and the page re-renders whenever the provider's value changes. On a valid
 * submit it sends a delete command through the API client, posts an alert and navigates to the
 * dashboard. Any exception is shown as an error alert instead.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Extensions;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages;

namespace NorreVio.App.Client.Pages.Organizations;

[Route("organizations/{organizationId:guid}/delete")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public partial class Delete : SafeComponentBase
{
    public class DeleteOrganizationFormModel
    {
        [Required]
        public string ConfirmationText { get; set; }
    }

    [Inject]
    protected IApiClient ApiClient { get; set; }

    [Inject]
    protected NavigationManager NavigationManager { get; set; }

    [Inject]
    private ClientAppSettings ClientAppSettings { get; set; }

    [Inject]
    protected IAlertCollection AlertCollection { get; set; }

    [Inject]
    protected OrganizationProvider OrganizationProvider { get; set; }

    [Parameter]
    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    [Required]
    public OrganizationReadDto Organization => OrganizationProvider.Value;

    /// <summary>
    /// The user must type the slug form of the current name, so a rename arriving through the
    /// provider changes what counts as a match.
    /// </summary>
    private string RequiredConfirmationText => Organization.Name.ToSlug();

    private DeleteOrganizationFormModel FormModel { get; } = new();

    /// <summary>
    /// Ordinal string equality, so the typed text must match the slug character for character.
    /// </summary>
    private bool CanSubmit => FormModel.ConfirmationText == RequiredConfirmationText;

    private Busy Busy { get; } = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Subscribes immediately and pairs it with the matching unsubscribe, which runs when the
        // component is disposed.
        DoNowThen.UndoOnDispose(
            () => { OrganizationProvider.ValueChanged += OnOrganizationChanged; },
            () => { OrganizationProvider.ValueChanged -= OnOrganizationChanged; }
        );
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        StateHasChanged();
    }

    private async Task HandleValidSubmit()
    {
        // Disposing the returned handle at method exit ends the busy state on both success and
        // failure.
        using var _ = Busy.Start("Deleting organization...");

        try
        {
            // Captured before the await so that the id sent and the name in the success alert
            // refer to the same organization, even if the provider value changes meanwhile.
            var organization = Organization;
            var command = new DeleteOrganizationCommandV1(organization.Id);
            await ApiClient.Do<DeleteOrganizationCommandV1, DeleteOrganizationResponseV1>(command, CancellationToken.None);

            AlertCollection.Notify(Severity.Information, $"{organization.Name} has been permanently deleted.");
            // Reached only when the API call returned without throwing.
            NavigationManager.NavigateTo(new DashboardRoute().RelativeUri.ToString());
        }
        catch (Exception e)
        {
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }
}
