/*
 * Shows an organization's current plan, lets the user pick another plan and activate it, and shows
 * plan usage and good-standing figures. OnInitialized subscribes to the organization provider and
 * both state stores, passing each subscription together with its matching unsubscription, so store
 * or organization changes re-render the page. OnParametersSet builds Model from the loaded
 * organization and its active plan. The plan select writes through PlanIdTypeConversionWrapper
 * into Model.PlanId. On a valid submit, HandleValidSubmit first secures a payment method through
 * modals, then asks for confirmation, and only then sends Model to the API. Most displayed values
 * are computed properties, so they are recomputed from the stores on every access.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Billing;
using NorreVio.Api.Contracts.Organizations.Payments;
using NorreVio.Api.Contracts.Validation;
using NorreVio.Api.Contracts.Plans;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Services.Plans;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Plans;
using NorreVio.Common.Routes.Client.Pages.Organizations.Subscriptions;

namespace NorreVio.App.Client.Pages.Organizations.Subscriptions;

/// <summary>
/// The guid constraint means only GUID-shaped segments match this route, and the segment binds to
/// OrganizationId.
/// </summary>
[Route("/organizations/{organizationId:guid}/subscription")]
[Authorize]
[Layout(typeof(OrganizationLayout))]
public class Subscription : SafeComponentBase
{
    [Inject]
    private ClientAppSettings ClientAppSettings { get; set; } = default!;
    
    [Inject]
    protected IApiClient ApiClient { get; set; } = null!;
    
    [Inject]
    protected PlanStateStore PlanStateStore { get; set; } = null!;
    
    [Inject]
    protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;
    
    [Inject]
    protected Serilog.ILogger Logger { get; set; } = null!;
    
    [Inject]
    protected IAlertCollection AlertCollection { get; set; } = null!;
    
    [Inject]
    protected OrganizationProvider OrganizationProvider { get; set; } = null!;

    [Parameter]
    [Required]
    [NotDefault]
    public Guid OrganizationId { get; set; }

    /// <summary>
    /// This reads the provider's current value on every access. The null-forgiving operator hides
    /// the case of an organization that has not loaded yet, which OnParametersSet checks for
    /// explicitly.
    /// </summary>
    [Required]
    public OrganizationReadDto Organization => OrganizationProvider.Value!;
    
    [CascadingParameter]
    [Required]
    // ReSharper disable once InconsistentNaming
    public IModalService Modal { get; set; } = null!;

    /// <summary>
    /// Usage and standing come from the store on each access. OnParametersSet calls BumpStandings,
    /// and OnOrganizationStandingChanged re-renders when the store reports a change for this
    /// organization.
    /// </summary>
    [Required]
    public PlanUsageDto PlanUsage => OrganizationsStateStore.PlanUsageFor(OrganizationId);

    [Required]
    public decimal? Standing => OrganizationsStateStore.StandingFor(OrganizationId);

    /// <summary>
    /// SingleOrDefault throws if the organization has more than one active subscription. The free
    /// plan is used when the organization has no active subscription.
    /// </summary>
    [Optional]
    public Guid ActivePlanId => Organization?.ActiveSubscriptions.Select(s => (Guid?)s.PlanId).SingleOrDefault() ?? WellKnownPlans.FreePlanId;

    /// <summary>
    /// The list keeps available plans plus the active plan even when it is no longer available, so
    /// the select can still show the current plan. Plans are ordered by ascending approximate
    /// monthly rate. Because this is rebuilt on every access, ActivePlan, SelectedPlan and the
    /// render each rebuild and remap it.
    /// </summary>
    protected IReadOnlyCollection<PlanViewModel> PlanViewModels => PlanStateStore.Plans
        .Where(p => p.IsAvailable || p.Id == ActivePlanId)
        .OrderBy(p => p.BillingScheme.ExtractApproximateMonthlyRate())
        .Select(Map)
        .ToArray();

    /// <summary>
    /// Model stays default until OnParametersSet sees a loaded organization. It starts with PlanId
    /// equal to the active plan, so CanSubmit is false until the user picks a different plan.
    /// </summary>
    [Required]
    public ChangePlanCommandV1 Model { get; private set; } = default!;
    
    /// <summary>
    /// InputSelect here binds a string, so this property converts between that string and the Guid
    /// held in Model.PlanId.
    /// </summary>
    private string PlanIdTypeConversionWrapper
    {
        get => Model.PlanId.ToString()!;
        set
        {
            // A string that does not parse is ignored and leaves PlanId as it was. A successful
            // parse re-renders, so the features, pricing and submit button follow the new
            // selection.
            if (Guid.TryParse(value, out var guid))
            {
                Model.PlanId = guid;
                StateHasChanged();
            }
        }
    }
    
    /// <summary>
    /// This is null when the active plan id is not among the store's plans, for example before
    /// plans have loaded. The features and pricing properties below fall back to empty arrays in
    /// that case.
    /// </summary>
    [Required]
    public PlanViewModel ActivePlan => PlanViewModels.Where(pvm => pvm.Id == ActivePlanId).FirstOrDefault()!;
    
    [Required]
    public IReadOnlyCollection<string> ActivePlanFeatures => ActivePlan?.Features ?? Array.Empty<string>();
    
    [Required]
    public IReadOnlyCollection<string> ActivePlanPricing => ActivePlan?.Pricing ?? Array.Empty<string>();
    
    /// <summary>
    /// The selected plan is looked up in the same filtered list, so it is null for an id outside
    /// it.
    /// </summary>
    [Required]
    public PlanViewModel SelectedPlan => PlanViewModels.Where(pvm => pvm.Id == Model.PlanId).FirstOrDefault()!;

    [Required]
    public IReadOnlyCollection<string> SelectedPlanFeatures => SelectedPlan?.Features ?? Array.Empty<string>();

    [Required]
    public IReadOnlyCollection<string> SelectedPlanPricing => SelectedPlan?.Pricing ?? Array.Empty<string>();

    /// <summary>
    /// Submission is allowed only for a real change to a paid plan. For example, with active plan
    /// A: selecting A gives false, selecting the free plan gives false, and selecting another
    /// listed plan B gives true.
    /// </summary>
    private bool CanSubmit
    {
        get
        {
            if (SelectedPlan == null)
                return false;

            if (SelectedPlan.Id == WellKnownPlans.FreePlanId)
                return false;

            if (Model?.PlanId == ActivePlanId) 
                return false;

            return true;
        }
    }
    
    /// <summary>
    /// Cancel is offered only when the active plan is known and is not the free plan. This gates
    /// the danger zone at the end of the render.
    /// </summary>
    private bool CanCancel
    {
        get
        {
            if (ActivePlan == null)
                return false;
                
            if (ActivePlan.Id == WellKnownPlans.FreePlanId)
                return false;

            return true;
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each call pairs an event subscription with its matching unsubscription, so the handlers
        // stay attached only while the component is alive.
        DoNowThen.UndoOnDispose(
            () => OrganizationProvider.ValueChanged += OnOrganizationChanged,
            () => OrganizationProvider.ValueChanged -= OnOrganizationChanged
        );

        // A plan store change re-renders directly, because PlanViewModels and everything derived
        // from it are read from that store.
        DoNowThen.UndoOnDispose(
            () => PlanStateStore.StateHasChanged += StateHasChanged,
            () => PlanStateStore.StateHasChanged -= StateHasChanged
        );

        DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.OrganizationStandingChanged += OnOrganizationStandingChanged,
            () => OrganizationsStateStore.OrganizationStandingChanged -= OnOrganizationStandingChanged
        );
    }
    
    /// <summary>
    /// This re-renders because most of the displayed state is derived from the organization. An
    /// organization arriving after parameters were set gets its model and standings here.
    /// </summary>
    private void OnOrganizationChanged(OrganizationReadDto _)
    {
        // When the organization id differs from the one in Model (or Model is still unset),
        // OnParametersSet rebuilds Model and requests standings. When the same organization is
        // sent again, the page only re-renders and the user's current selection is kept.
        if (Model?.OrganizationId != Organization.Id) OnParametersSet();
        StateHasChanged();
    }
    
    private void OnOrganizationStandingChanged(Guid organizationId, PlanUsageDto planUsage, decimal standing)
    {
        // Events for other organizations are ignored. The page reads the new values back from the
        // store through PlanUsage and Standing, so the event arguments are not needed.
        if (organizationId != OrganizationId)
            return;
        
        StateHasChanged();
    }
    
    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Until the organization is available (the provider holds a placeholder while it loads),
        // Model stays unset and no standings are requested.
        if (Organization is null or NullOrganizationDto) return;

        OrganizationsStateStore.BumpStandings(OrganizationId);

        Logger.Verbose("Active plan is {PlanId}", ActivePlanId);

        // Replacing Model on every parameter set resets the selection to the active plan, so a
        // pending unsubmitted choice is lost.
        Model = new ChangePlanCommandV1(
            Organization.Id,
            ActivePlanId
        );
    }

    /// <summary>
    /// Submission runs in three steps: ensure a payment method, confirm the change, then send the
    /// command. A false result from either of the first two steps stops quietly without calling the
    /// API. Only UserErrorApiClientException is turned into an alert; any other exception
    /// propagates.
    /// </summary>
    protected async Task HandleValidSubmit()
    {
        try
        {
            if (!await EnsureCustomerHasPaymentMethod(CancellationToken.None))
            {
                Logger.Information("Customer did not enter a payment method. Not continuing with subscription change.");
                return;
            }

            // Apply changes
            if (await ShowConfirmationModal(ActivePlan.Name, SelectedPlan.Name, SelectedPlanPricing, CancellationToken.None))
            {
                // The command carries the organization id and the chosen PlanId from Model.
                await ApiClient.Do(Model, CancellationToken.None);

                AlertCollection.Notify(
                    Severity.Information,
                    "Your subscription has been changed."
                );
            }
        }
        catch (UserErrorApiClientException apiClientException)
        {
            AlertCollection.Notify(Severity.Error, apiClientException.Message);
        }
    }

    private async Task<bool> ShowConfirmationModal(string currentPlan, string newPlan, IReadOnlyCollection<string> newPlanPricing, CancellationToken cancellationToken)
    {
        var modalParameters = new ModalParameters();
        // Parameter keys use nameof so they match the modal's property names.
        modalParameters.Add(nameof(SubscriptionChangeConfirmationModal.CurrentPlan), currentPlan);
        modalParameters.Add(nameof(SubscriptionChangeConfirmationModal.NewPlan), newPlan);
        modalParameters.Add(nameof(SubscriptionChangeConfirmationModal.NewPlanPricing), newPlanPricing);
        
        var modalResult = await Modal
            .Show<SubscriptionChangeConfirmationModal>(
                title: "Confirm plan change",
                parameters: modalParameters
            )
            .Result;

        // Only a cancelled result stops the change. Any other closing counts as confirmation,
        // whatever data it carries.
        if (modalResult.Cancelled)
        {
            Logger.Debug("Customer cancelled at confirmation page.");
            return false;
        }

        Logger.Debug("Customer confirmed plan change.");
        return true;
    }
    
    /// <summary>
    /// When a valid stored method exists, the user is asked whether to reuse it. Choosing it
    /// returns true immediately, while declining falls through to the capture modal. A capture
    /// modal that closes without being cancelled counts as success.
    /// </summary>
    public async Task<bool> EnsureCustomerHasPaymentMethod(CancellationToken cancellationToken)
    {
        if (await CustomerHasValidPaymentMethod(cancellationToken))
        {
            var modalResult = await Modal.Show<UseExistingPaymentMethodModal>(
                "Use stored payment details?"
            ).Result;

            // This also fails when Data is null, such as when the modal is dismissed. That case
            // returns false outright rather than offering card capture.
            if (modalResult.Data is not UseExistingPaymentMethodModal.Decision decision)
                return false;

            if (decision == UseExistingPaymentMethodModal.Decision.ExistingPaymentMethod)
            {
                Logger.Debug("Customer has an existing valid payment method and has chosen to use it.");
                return true;
            }

            Logger.Debug("Customer has an existing valid payment method but does not wish to use it.");
        }
        
        Logger.Debug("Displaying payment method capture modal.");

        var modalParameters = new ModalParameters();
        // The capture modal receives the whole organization, not just its id.
        modalParameters.Add(nameof(PaymentMethodModal.Organization), Organization);
        
        var modalResult2 = await Modal.Show<PaymentMethodModal>(
            "Card details",
            parameters: modalParameters
        ).Result;

        if (modalResult2.Cancelled)
        {
            Logger.Debug("Customer cancelled payment method capture modal.");
            return false;
        }

        return true;
    }

    private async Task<bool> CustomerHasValidPaymentMethod(CancellationToken cancellationToken)
    {
        // The check is keyed by the route's OrganizationId.
        var query = new HasValidPaymentMethodRequestV1(
            OrganizationId
        );

        var response = await ApiClient.Request(query, cancellationToken);
        
        return response.HasValidPaymentMethod;
    }

    private static PlanViewModel Map(PlanDto planDto)
    {
        // Features and pricing are materialized into arrays so the view model holds fixed lists
        // that the render can enumerate repeatedly.
        var features = planDto.ExtractFeatures().ToArray();

        var pricing = planDto.BillingScheme.ExtractPricing().ToArray();

        return new PlanViewModel(
            planDto.Id,
            planDto.Name,
            features,
            pricing,
            planDto.IsAvailable,
            planDto.AllowsActiveUsers,
            planDto.AllowsCustomDomains,
            planDto.AllowsCustomTemplates
        );
    }

    /// <summary>
    /// With payments disabled, or for a complimentary organization, only a notice is rendered and
    /// nothing else. Otherwise the page shows the header, the plan form, discounts and, when
    /// allowed, the danger zone. Sequence numbers are fixed per source position, as Blazor's
    /// diffing expects, so loops reuse the same numbers on each iteration.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!ClientAppSettings.PaymentsEnabled)
        {
            builder.OpenComponent<PaymentsNotAvailableNotice>(0);
            builder.CloseComponent();
            return;
        }

        if (Organization.IsComplimentary)
        {
            builder.OpenComponent<ComplimentaryAccessNotice>(1);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<PageHeader>(2);
        builder.AddAttribute(3, "Value", "Subscription");
        builder.AddAttribute(4, "Level", 2);
        builder.CloseComponent();

        builder.OpenComponent<EditForm>(6);
        builder.AddAttribute(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        builder.AddAttribute(8, "Model", Model);
        builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(10);
            formBuilder.CloseComponent();

            // Plan selection
            formBuilder.OpenElement(12, "div");
            formBuilder.AddAttribute(13, "class", "row mb-3");
            formBuilder.OpenElement(14, "div");
            formBuilder.AddAttribute(15, "class", "col");
            formBuilder.OpenComponent<FormField>(16);
            formBuilder.AddAttribute(17, "Id", "plan");
            formBuilder.AddAttribute(18, "Label", "Plan");
            formBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<InputSelect<string>>(20);
                fieldBuilder.AddAttribute(21, "id", "plan");
                fieldBuilder.AddAttribute(22, "class", "form-select form-select-lg");
                // Value, ValueChanged and ValueExpression together form InputSelect's binding.
                // ValueExpression names the wrapper property as the field that EditForm tracks.
                fieldBuilder.AddAttribute(23, "Value", PlanIdTypeConversionWrapper);
                fieldBuilder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => PlanIdTypeConversionWrapper = value));
                fieldBuilder.AddAttribute(25, "ValueExpression", (Expression<Func<string>>)(() => PlanIdTypeConversionWrapper));
                fieldBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(optionsBuilder =>
                {
                    foreach (var plan in PlanViewModels)
                    {
                        optionsBuilder.OpenElement(27, "option");
                        // The filter admits unavailable plans only when they are active, so the
                        // only option that can be disabled is the current plan, which stays
                        // visible but cannot be picked again.
                        optionsBuilder.AddAttribute(28, "disabled", !plan.IsAvailable);
                        // The Guid renders as its string form, which Guid.TryParse in the wrapper
                        // reads back.
                        optionsBuilder.AddAttribute(29, "value", plan.Id);
                        optionsBuilder.AddContent(30, plan.Name);
                        optionsBuilder.CloseElement();
                    }
                }));
                fieldBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            // Features
            formBuilder.OpenElement(32, "div");
            formBuilder.AddAttribute(33, "class", "row mb-3");
            formBuilder.OpenElement(34, "div");
            formBuilder.AddAttribute(35, "class", "col");
            formBuilder.AddMarkupContent(36, "<h4>Features</h4>\n            ");
            formBuilder.OpenElement(37, "div");
            formBuilder.OpenElement(38, "ul");
            // Features and pricing describe the plan being selected, not the active one, so they
            // update as the user changes the select.
            foreach (var feature in SelectedPlanFeatures)
            {
                formBuilder.OpenElement(39, "li");
                formBuilder.AddContent(40, feature);
                formBuilder.CloseElement();
            }
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            // Pricing
            formBuilder.OpenElement(42, "div");
            formBuilder.AddAttribute(43, "class", "row mb-3");
            formBuilder.OpenElement(44, "div");
            formBuilder.AddAttribute(45, "class", "col");
            formBuilder.AddMarkupContent(46, "<h4>Pricing</h4>\n            ");
            formBuilder.OpenElement(47, "div");
            formBuilder.OpenElement(48, "ul");
            formBuilder.AddAttribute(49, "class", "list-unstyled");
            foreach (var price in SelectedPlanPricing)
            {
                formBuilder.OpenElement(50, "li");
                formBuilder.AddContent(51, price);
                formBuilder.CloseElement();
            }
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            // Usage and standing
            formBuilder.OpenElement(53, "div");
            formBuilder.AddAttribute(54, "class", "row mb-3");
            formBuilder.OpenElement(55, "div");
            formBuilder.AddAttribute(56, "class", "col");
            formBuilder.AddMarkupContent(57, "<h4>Usage</h4>\n            ");
            formBuilder.OpenElement(58, "ul");
            formBuilder.AddAttribute(59, "class", "list-unstyled");

            formBuilder.OpenElement(60, "li");
            // Each line shows actual usage against the allowance, for example 3 / 5 user(s).
            formBuilder.AddContent(61, PlanUsage.ActualActiveUsers);
            formBuilder.AddContent(62, " ");
            formBuilder.AddMarkupContent(63, "<text>/</text> ");
            formBuilder.AddContent(64, PlanUsage.AllowedActiveUsers);
            formBuilder.AddContent(65, " user(s)");
            formBuilder.CloseElement();

            formBuilder.OpenElement(67, "li");
            formBuilder.AddContent(68, PlanUsage.ActualCustomDomains);
            formBuilder.AddContent(69, " ");
            formBuilder.AddMarkupContent(70, "<text>/</text> ");
            formBuilder.AddContent(71, PlanUsage.AllowedCustomDomains);
            formBuilder.AddContent(72, " domain(s)");
            formBuilder.CloseElement();

            formBuilder.OpenElement(74, "li");
            formBuilder.AddContent(75, PlanUsage.ActualCustomTemplates);
            formBuilder.AddContent(76, " ");
            formBuilder.AddMarkupContent(77, "<text>/</text> ");
            formBuilder.AddContent(78, PlanUsage.AllowedCustomTemplates);
            formBuilder.AddContent(79, " custom template(s)");
            formBuilder.CloseElement();

            formBuilder.CloseElement();

            formBuilder.OpenElement(81, "p");
            formBuilder.AddMarkupContent(82, "\n                This organization is in ");
            // Standing is a fraction shown as a percentage with at least two digits. For example,
            // 0.5 shows as 50 and 0.05 shows as 05. A null Standing renders as empty text.
            formBuilder.AddContent(83, $"{Standing * 100:#00}");
            formBuilder.AddMarkupContent(84, "<text>%</text> good standing. ");
            formBuilder.OpenElement(85, "em");
            formBuilder.OpenElement(86, "a");
            // The link target is built from the route's OrganizationId.
            formBuilder.AddAttribute(87, "href", new StandingRoute(OrganizationId).RelativeUri);
            formBuilder.AddContent(88, "What does this mean?");
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            formBuilder.OpenComponent<BlockButtons>(90);
            formBuilder.AddAttribute(91, "Right", (RenderFragment)(buttonsBuilder =>
            {
                buttonsBuilder.OpenElement(92, "button");
                buttonsBuilder.AddAttribute(93, "role", "button");
                buttonsBuilder.AddAttribute(94, "type", "submit");
                buttonsBuilder.AddAttribute(95, "class", "btn btn-primary");
                // The button stays disabled while CanSubmit is false, so a submit for the active
                // plan or the free plan cannot be triggered from it.
                buttonsBuilder.AddAttribute(96, "disabled", !CanSubmit);
                buttonsBuilder.AddMarkupContent(97, "Activate…");
                buttonsBuilder.CloseElement();
            }));
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // Discounts render for every organization that reaches the form, whatever plan it has.
        builder.OpenComponent<Discounts>(99);
        builder.AddAttribute(100, "OrganizationId", OrganizationId);
        builder.CloseComponent();

        if (CanCancel)
        {
            builder.AddMarkupContent(101, "<hr>\n    ");
            builder.AddMarkupContent(102, "<h2>Danger zone</h2>");
            builder.OpenComponent<BlockButtons>(103);
            builder.AddAttribute(104, "Right", (RenderFragment)(buttonsBuilder =>
            {
                buttonsBuilder.OpenComponent<NavLink>(105);
                buttonsBuilder.AddAttribute(106, "class", "btn btn-outline-danger");
                // Cancelling is not done on this page. The button is a link to the cancel route
                // for the same organization.
                buttonsBuilder.AddAttribute(107, "href", new CancelRoute(OrganizationId).RelativeUri);
                buttonsBuilder.AddAttribute(108, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.AddMarkupContent(109, "Cancel your subscription…");
                }));
                buttonsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
