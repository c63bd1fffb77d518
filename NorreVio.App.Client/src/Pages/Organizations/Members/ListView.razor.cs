/*
 * Renders the member view models supplied by its parent and lets the user change a member's role.
 * On every parameter set it builds one role edit model per person, holding that member's current
 * role. A submitted edit context is turned into a ChangeMemberRoleCommandV1 and sent through
 * IApiClient. On a user-error exception the component shows an alert and puts the edited role back
 * to the role in the view model.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Members;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Services.Alerts;
using Severity = NorreVio.App.Client.Services.Alerts.Severity;

namespace NorreVio.App.Client.Pages.Organizations.Members;

[Layout(typeof(OrganizationLayout))]
public partial class ListView : SafeComponentBase
{
    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;

    [Inject] protected OrganizationProvider OrganizationProvider { get; set; } = null!;

    [Required] public OrganizationReadDto Organization => OrganizationProvider.Value!;

    [Parameter]
    [Required]
    public IReadOnlyCollection<OrganizationMemberViewModel> Memberships { get; set; } = null!;

    /// <summary>
    /// This is not a component parameter; it is filled only in OnParametersSet.
    /// </summary>
    [Required]
    public Dictionary<Guid, MemberRoleEditModel> MemberRoleEditModels { get; set; } = null!;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        DoNowThen.UndoOnDispose(
            () => OrganizationProvider.ValueChanged += OnOrganizationChanged,
            () => OrganizationProvider.ValueChanged -= OnOrganizationChanged);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Every parameter set rebuilds all edit models from Memberships, replacing any unsaved
        // role edits. ToDictionary throws if the same PersonId appears twice.
        MemberRoleEditModels = Memberships
            .ToDictionary(
                m => m.PersonId,
                m => new MemberRoleEditModel(m.PersonId, m.Role));
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        StateHasChanged();
    }

    public class MemberRoleEditModel
    {
        public MemberRoleEditModel(Guid personId, OrganizationMembershipRole role)
        {
            PersonId = personId;
            Role = role;
        }

        public Guid PersonId { get; }
        public OrganizationMembershipRole Role { get; set; }
    }

    private async Task ChangeMemberRole(EditContext editContext)
    {
        // Edit contexts whose model is not a MemberRoleEditModel are ignored.
        if (!(editContext.Model is MemberRoleEditModel model))
        {
            return;
        }

        // Single throws if the person is not in Memberships or appears more than once. It is read
        // before the call so that the old role is available for reverting.
        var membership = Memberships
            .Where(m => m.PersonId == model.PersonId)
            .Single();
        try
        {
            var command = new ChangeMemberRoleCommandV1(
                Organization.Id,
                model.PersonId,
                model.Role);
            // Only UserErrorApiClientException is handled here; any other exception propagates out
            // of the handler.
            await ApiClient.Do(command);
        }
        catch (Api.Client.UserErrorApiClientException e)
        {
            AlertCollection.Notify(
                Severity.Error,
                e.Message);
            // Restores the role shown before the edit, so the form matches the last known
            // membership.
            model.Role = membership.Role;
        }
    }
}
