/*
 * Renders the user's pending organisation invitations from InvitationsStateStore, with Accept and
 * Decline buttons on each row. The component attaches its own StateHasChanged to the store's
 * change event, so the table re-renders whenever the store reports a change. Each row gets a Busy
 * looked up by invitation id, and that Busy is handed to both of the row's buttons and to
 * whichever handler runs. Accept and decline are delegated to the store. Errors appear as alerts,
 * and only an accept also confirms success.
 */
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.Api.Contracts.Organizations.Invitations;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Profile.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.App.Client.Pages.Profile;

[Route("/profile/invitations")]
[Authorize]
[Layout(typeof(ProfileLayout))]
public class Invitations : SafeComponentBase
{
    [Inject] protected PersonStateStore PersonStateStore { get; set; } = null!;

    [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;

    [Inject] protected NavigationManager NavigationManager { get; set; } = null!;

    [Inject] protected InvitationsStateStore InvitationsStateStore { get; set; } = null!;
    /// <summary>
    /// Read from the store on every access, never cached in the component.
    /// </summary>
    [Required] public IReadOnlyCollection<InvitationReadDto> PendingInvitations => InvitationsStateStore.PendingInvitations;

    /// <summary>
    /// Looks up the Busy for an invitation id in _busyByInvitation through GetOrAdd, so the buttons
    /// and handlers of a row use the entry for the same key.
    /// </summary>
    private Busy Busy(Guid id) => 
        _busyByInvitation.GetOrAdd(id);

    private readonly ConcurrentDictionary<Guid, Busy> _busyByInvitation = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        DoNowThen.UndoOnDispose(
            () =>
            {
                // The store's event is bound straight to the component's StateHasChanged; the
                // removal uses the same method group so the matching delegate is detached.
                InvitationsStateStore.StateHasChanged += StateHasChanged;
            },
            () =>
            {
                InvitationsStateStore.StateHasChanged -= StateHasChanged;
            });
    }

    private async Task Accept(InvitationReadDto invitation)
    {
        // Only this invitation's Busy is started, leaving other rows unaffected.
        using var _ = Busy(invitation.Id).Start("Accepting...");
        try
        {
            await InvitationsStateStore.AcceptInvitation(invitation, CancellationToken.None);
            AlertCollection.Notify(Severity.Information,
                $"Your invitation to join {invitation.OrganizationName} has been accepted.");
        }
        catch (Exception e)
        {
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    private async Task Decline(InvitationReadDto invitation)
    {
        using var _ = Busy(invitation.Id).Start("Declining...");
        try
        {
            // Unlike Accept, a successful decline posts no alert.
            await InvitationsStateStore.DeclineInvitation(invitation, CancellationToken.None);
        }
        catch (Exception e)
        {
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "My invitations");
        builder.AddComponentParameter(2, "Divider", true);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "table-responsive text-nowrap");
        builder.OpenElement(6, "table");
        builder.AddAttribute(7, "class", "table table-hover");
        builder.AddMarkupContent(8, "<thead><tr><th scope=\"col\">Organisation</th>\n                <th scope=\"col\">Role</th>\n                <th scope=\"col\">Invited by</th>\n                <th scope=\"col\">Respond</th></tr></thead>\n        ");
        builder.OpenElement(9, "tbody");
        foreach (var invitation in PendingInvitations)
        {
            builder.OpenElement(10, "tr");
            // Keying rows by invitation id keeps row identity when invitations are removed from
            // the list.
            builder.SetKey(invitation.Id);

            builder.OpenElement(11, "td");
            builder.AddContent(12, invitation.OrganizationName);
            builder.CloseElement();
            builder.AddMarkupContent(13, "\n                    ");

            builder.OpenElement(14, "td");
            builder.AddContent(15, invitation.Role);
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n                    ");

            builder.OpenElement(17, "td");
            builder.AddContent(18, invitation.InvitedBy);
            builder.CloseElement();
            builder.AddMarkupContent(19, "\n                    ");

            builder.OpenElement(20, "td");

            builder.OpenComponent<BusyButton>(21);
            builder.AddComponentParameter(22, "class", "btn btn-primary");
            builder.AddComponentParameter(23, "Busy", Busy(invitation.Id));
            // Each foreach iteration has its own invitation variable, so each lambda binds the
            // invitation of its own row.
            builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Accept(invitation)));
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(26, "Accept");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(27, "\n                        ");

            builder.OpenComponent<BusyButton>(28);
            builder.AddComponentParameter(29, "class", "btn btn-outline-secondary");
            builder.AddComponentParameter(30, "Busy", Busy(invitation.Id));
            builder.AddComponentParameter(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Decline(invitation)));
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(33, "Decline");
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The table and its header are still rendered; this message is added after the table only
        // when the list is empty.
        if (PendingInvitations.None())
        {
            builder.AddMarkupContent(34, "<p>\n        You have no pending invitations.\n    </p>");
        }
    }
}
