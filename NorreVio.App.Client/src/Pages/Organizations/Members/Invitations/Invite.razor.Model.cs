/*
 * Holds what the invite page's render and submit code uses: injected API, alert and navigation
 * services, the organization id, a busy indicator shared with the submit button, and the form
 * model the inputs fill in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Components;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;

namespace NorreVio.App.Client.Pages.Organizations.Members.Invitations;

public partial class Invite
{
    [Inject]
    protected IApiClient ApiClient { get; set; } = null!;

    [Inject]
    protected IAlertCollection AlertCollection { get; set; } = null!;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;

    [Parameter]
    [Required]
    public Guid OrganizationId { get; set; }

    private Busy Busy { get; } = new();

    /// <summary>
    /// Created once per component and never replaced, so the bound inputs and the submit command
    /// read the same instance.
    /// </summary>
    public Model EditModel { get; } = new();

    /// <summary>
    /// Administrator is left out, so an invitation can only offer the other roles.
    /// </summary>
    public IReadOnlyCollection< OrganizationMembershipRole > Roles => Enum.GetValues< OrganizationMembershipRole >()
        .Where( v => v != OrganizationMembershipRole.Administrator )
        .ToArray();

    public class Model
    {
        [Required]
        [EmailAddress]
        public string EmailAddress { get; set; } = null!;

        [Required]
        public OrganizationMembershipRole Role { get; set; } = OrganizationMembershipRole.Member;
    }
}
