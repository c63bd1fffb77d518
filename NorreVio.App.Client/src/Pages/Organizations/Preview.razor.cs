/*
 * A routed page that, every time its parameters are set, redirects to the field-defaults edit
 * route for the same organization id.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.Api.Contracts.Validation;
using System.ComponentModel.DataAnnotations;
using FieldDefaultsEditRoute = NorreVio.Common.Routes.Client.Pages.Organizations.FieldDefaults.EditRoute;

namespace NorreVio.App.Client.Pages.Organizations;

[Route("organizations/{organizationId:guid}/preview")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public partial class Preview : SafeComponentBase
{
    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;

    [Parameter]
    [Required, NotDefault]
    public Guid OrganizationId { get; set; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Replaces the current history entry, so going back skips this route instead of
        // redirecting again.
        NavigationManager.NavigateTo(new FieldDefaultsEditRoute(OrganizationId).RelativeUri.ToString(), replace: true);
    }
}
