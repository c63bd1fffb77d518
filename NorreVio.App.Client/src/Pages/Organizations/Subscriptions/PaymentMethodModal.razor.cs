using System.ComponentModel.DataAnnotations;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Payments;
using NorreVio.App.Client.Configuration;
using NorreVio.App.Client.Pages.Organizations.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.App.Client.Shared;
using ILogger = Serilog.ILogger;

namespace NorreVio.App.Client.Pages.Organizations.Subscriptions;

/// <summary>
/// Modal that creates a card payment method through the Stripe JS facade and attaches it to the
/// organisation. It closes with Ok only after the API call succeeds.
/// </summary>
[Layout(typeof(OrganizationLayout))]
public class PaymentMethodModal : SafeComponentBase {

    [Inject] protected IJSRuntime JsRuntime { get; set; } = null!;
    [Inject] protected ClientAppSettings ClientAppSettings { get; set; } = null!;
    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected ILogger Logger { get; set; } = null!;
    
    [CascadingParameter]
    [Required]
    public BlazoredModalInstance ModalInstance { get; set; } = null!;

    [Parameter]
    [Required]
    public OrganizationReadDto Organization { get; set; } = null!;

    /// <summary>
    /// The cast assumes WebAssembly, where the runtime is in-process. Under any other runtime, the
    /// null-forgiving cast leaves this null and the first InvokeVoid throws.
    /// </summary>
    private IJSInProcessRuntime _jsRuntime = null!;

    protected override void OnInitialized() {
        base.OnInitialized();
        // Previously this was put in `OnAfterRenderAsync`. "OnAfterRender" means that the DOM
        // has been rendered, not the JS has been loaded. I just saw a javascript error
        // referring to the element not being found. I am hoping that in the case of
        // localisation the JS will be loaded from the memory cache and be 100% ready by
        // the time we get to `OnAfterRender`, but clearly it cannot be guaranteed. Moving it to
        // initialisation almost certainly helps, and because Blazor calls the entire component
        // tree in a hierarchy (from parent down, without await), it is super unlikely that there
        // will be any race condition between this and rendering the card element, since that
        // is definitely lower in the hierarchy and will be rendered AFTER this call has returned.
        // In other words when screen renders, card will be available and can be used.
        _jsRuntime = (JsRuntime as IJSInProcessRuntime)!;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender) {
        await base.OnAfterRenderAsync(firstRender);
        // Init and payment method creation run only once. A second attempt needs the modal to be
        // opened again.
        if (!firstRender) return;
        
        var publishableStripeKey = ClientAppSettings.StripePublishableClientKey;
        // Must run before createPaymentMethod, and only after the first render, because both rely
        // on the card-element div rendered below.
        _jsRuntime.InvokeVoid("window.stripeFacade.init", publishableStripeKey);

        var name = Organization.Name;
        var email = Organization.EmailAddress;
        var telephoneNumber = Organization.PhoneNumber;
        
        // Calls Stripe and asks to create a PaymentMethod (set of card details)
        // for this customer in Stripe's systems. Stripe returns
        // us a PaymentMethodId which should not be considered sensitive (it is not
        // card details). If our code somehow did it wrong, it is not a security problem
        // because someone would have to already know our secret API key to do anything
        // that is useful with it. But giving away the payment method is technically problematic
        // because it would allow Alice to attach a set of cards to Bob's subscription,
        // and if those cards are stolen they are linked to her in Stripe forever.
        string json = await _jsRuntime.InvokeAsync<string>("window.stripeFacade.createPaymentMethod", CancellationToken.None,
            name, email, telephoneNumber);
        // When deserializing strings, JsonConvert seems to automatically remove quotes,
        // i.e. `"pm_123"` becomes `pm_123` in memory. I'm confused as to why confused, but
        // it is very clear from the debugger that this is happening.
        var paymentMethodId = JsonConvert.DeserializeObject<string>(json)!;
        // Nothing here catches a failure. If the API call throws, the modal stays open and neither
        // the log line nor CloseAsync runs.
        var command = new AttachPaymentMethodCommandV1(paymentMethodId, Organization.Id);
        await ApiClient.Do(command);
        
        Logger.Information("Payment method created and attached to {OrganizationId}", Organization.Id);

        // Closes only after a successful attach, so callers receiving Ok can assume the
        // organisation has the payment method.
        await ModalInstance.CloseAsync(
            ModalResult.Ok("Payment method created and attached to customer")); 
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "form");
        builder.AddAttribute(1, "id", "subscription-form");
        // These element ids are what the JS facade looks up. Renaming them breaks card mounting
        // and error display.
        builder.AddMarkupContent(2, "<div id=\"card-element\" class=\"mb-3\"></div>");
        builder.AddMarkupContent(3,
            "<p>Your payment details are stored securely using a third-party payment provider (Stripe).</p>" +
            "<div id=\"card-errors\" role=\"alert\"></div>");
        builder.OpenComponent<BlockButtons>(4);
        builder.AddComponentParameter(5, "Middle", (RenderFragment)(buttons => {
            buttons.AddMarkupContent(6,
                "<button class=\"btn btn-primary\" type=\"submit\">Save payment details and continue</button>");
        }));
        builder.AddComponentParameter(7, "Right", (RenderFragment)(buttons => {
            buttons.OpenElement(8, "button");
            buttons.AddAttribute(9, "class", "btn btn-outline-secondary");
            buttons.AddAttribute(10, "type", "button");
            // A plain button type, so clicking it cancels the modal rather than submitting the
            // form to the card script.
            buttons.AddAttribute(11, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalInstance.CancelAsync()));
            buttons.AddContent(12, "Cancel");
            buttons.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
