/*
 * Renders a page where the signed-in user leaves an organization, but only after typing the text
 * that ToSlug produces from the organization's name. The organization comes from the injected
 * OrganizationProvider. OnInitialized subscribes to its ValueChanged event so the page re-renders
 * on every change, and the subscription is removed when the page is disposed. The render tree
 * builds an EditForm over a one-field form model, and the submit button stays disabled until the
 * typed text matches. A valid submit sends LeaveOrganizationCommandV1, shows an information alert
 * and navigates to the dashboard. If anything throws, the exception message is shown as an error
 * alert instead.
 */
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Extensions;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Members;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.App.Client.Pages.Organizations;

[Route("organizations/{organizationId:guid}/leave")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public class Leave : SafeComponentBase
{
    [Inject]
    protected IApiClient ApiClient { get; set; } = null!;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    protected IAlertCollection AlertCollection { get; set; } = null!;

    [Inject]
    protected OrganizationProvider OrganizationProvider { get; set; } = null!;

    [Parameter]
    [Required, NotDefault]
    public Guid OrganizationId { get; set; }

    /// <summary>
    /// Reads the provider's current value with the null-forgiving operator, so the page relies on
    /// an organization being present before it renders. Name is dereferenced below, and a null
    /// organization would throw during rendering.
    /// </summary>
    [Required]
    public OrganizationReadDto Organization => OrganizationProvider.Value!;

    private Busy Busy { get; } = new Busy();

    private LeaveOrganizationFormModel FormModel { get; } = new LeaveOrganizationFormModel();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Subscribes immediately and registers the matching unsubscribe for disposal, so the
        // provider does not keep calling into a disposed page.
        DoNowThen.UndoOnDispose(() => OrganizationProvider.ValueChanged += OnOrganizationChanged,
                                () => OrganizationProvider.ValueChanged -= OnOrganizationChanged);
    }

    /// <summary>
    /// Re-rendering refreshes the header text, the required confirmation text and the button label
    /// from the new organization.
    /// </summary>
    private void OnOrganizationChanged(OrganizationReadDto? organization) => StateHasChanged();

    /// <summary>
    /// Recomputed on every access, so it always follows the current organization's name rather than
    /// the name at first render.
    /// </summary>
    private string RequiredConfirmationText => Organization.Name!.ToSlug();
    /// <summary>
    /// Ordinal, case-sensitive equality. A null ConfirmationText never equals a non-null required
    /// text, so the button starts disabled.
    /// </summary>
    private bool CanSubmit => FormModel.ConfirmationText == RequiredConfirmationText;

    private async Task HandleValidSubmit()
    {
        // The busy scope ends when the method returns, including after an exception is caught
        // below, which re-enables the button.
        using var busy = Busy.Start($"Leaving {Organization.Name}...");

        try
        {
            // Captured before the await so the success alert names the organization that was
            // actually left, even if the provider's value changes meanwhile.
            var organization = Organization;

            await ApiClient.Do(new LeaveOrganizationCommandV1(organization.Id));

            AlertCollection.Notify(Severity.Information, $"You have left {organization.Name}.");
            // Reached only when the command completes without throwing. A failure skips both the
            // alert and the navigation.
            NavigationManager.NavigateTo(new DashboardRoute().RelativeUri.ToString());
        }
        catch (Exception ex)
        {
            // Every exception is caught, and its message goes to an error alert. The user stays on
            // the page and can retry.
            AlertCollection.Notify(Severity.Error, ex.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Leave organisation");
        builder.AddComponentParameter(2, "Level", 2);
        builder.CloseComponent();

        builder.OpenComponent<EditForm>(3);
        builder.AddComponentParameter(4, "Model", FormModel);
        // EditForm calls this only after DataAnnotationsValidator passes. Because ConfirmationText
        // is Required, empty input never reaches the API call.
        builder.AddComponentParameter(5, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        // The edit context argument is ignored, and the same BuildFormContent fragment renders on
        // each pass.
        builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(_ => BuildFormContent));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.OpenElement(2, "h2");
        builder.AddContent(3, "You're about to leave ");
        builder.AddContent(4, Organization.Name);
        builder.AddContent(5, ".");
        builder.CloseElement();
        builder.OpenElement(6, "p");
        builder.AddContent(7, "If you leave ");
        builder.AddContent(8, Organization.Name);
        builder.AddContent(9, " you won't be able to re-add yourself - an organisation administrator will need to do that for you.");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "mb-3");
        builder.OpenElement(12, "label");
        builder.AddAttribute(13, "for", "confirmationText");
        builder.AddAttribute(14, "class", "form-label");
        builder.AddContent(15, "If you wish to continue, please type ");
        builder.OpenElement(16, "strong");
        builder.AddContent(17, RequiredConfirmationText);
        builder.CloseElement();
        builder.AddContent(18, " into the confirmation field below.");
        builder.CloseElement();
        builder.OpenElement(19, "input");
        builder.AddAttribute(20, "id", "confirmationText");
        builder.AddAttribute(21, "type", "text");
        builder.AddAttribute(22, "autocorrect", "off");
        builder.AddAttribute(23, "autocapitalize", "none");
        builder.AddAttribute(24, "class", "form-control");
        builder.AddAttribute(25, "value", BindConverter.FormatValue(FormModel.ConfirmationText));
        // Hand-written equivalent of binding on the input event. The model updates on each
        // keystroke, so CanSubmit is re-evaluated while the user types rather than on blur.
        builder.AddAttribute(26, "oninput", EventCallback.Factory.CreateBinder(this, value => FormModel.ConfirmationText = value, FormModel.ConfirmationText));
        // Tells the renderer that this binder owns the value attribute, so typed text is not
        // overwritten by a stale value on re-render.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "mb-3");
        builder.OpenComponent<BusyButton>(29);
        builder.AddComponentParameter(30, "Busy", Busy);
        // Passed as a delegate rather than a bool, so BusyButton can read the current match state
        // instead of a snapshot taken at this render.
        builder.AddComponentParameter(31, "ShouldDisable", (Func<bool>)(() => !CanSubmit));
        builder.AddComponentParameter(32, "type", "submit");
        builder.AddComponentParameter(33, "class", "btn btn-lg btn-danger");
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.AddContent(35, "Leave the ");
            buttonBuilder.AddContent(36, Organization.Name);
            buttonBuilder.AddContent(37, " organisation");
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Holds only the typed text. Required rejects null and empty input at validation, and the
    /// exact match against the slug is enforced separately by CanSubmit.
    /// </summary>
    public class LeaveOrganizationFormModel
    {
        [Required]
        public string? ConfirmationText { get; set; }
    }
}
