using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NorreVio.App.Client.Configuration;
using NorreVio.Common;
using NorreVio.Common.Configuration;
using NorreVio.Common.Routes;
using NorreVio.Common.Routes.App.Blog;
using NorreVio.Common.Routes.App.Legal;
using NorreVio.Common.Routes.Client.Pages;

namespace NorreVio.App.Client.Shared;

/// <summary>
/// Site footer with legal, product, API/status and company-registration columns, plus the build's
/// version and commit.
/// </summary>
public class Footer : SafeComponentBase
{
    // Per-session, non-sensitive support ticket identifier used for traceability (#548).
    // Not tied to any user, email, or persistent identifier.
    private static readonly string SupportSubject =
        "NorreVio support (Ticket " + Guid.NewGuid().ToString().Split('-')[0] + ")";

    [Inject]
    protected ApiEndpointConfiguration ApiEndpointConfiguration { get; set; }

    private Uri ApiUri => new Uri(ApiEndpointConfiguration.Endpoint, "/");

    /// <summary>
    /// The subject is escaped so spaces and parentheses survive in the mailto link; being static,
    /// the ticket part stays the same for the whole app session.
    /// </summary>
    private string SupportEmailHref => "mailto:support@helpdesk.example?subject=" + Uri.EscapeDataString(SupportSubject);

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "footer");
        __builder.AddAttribute(1, "class", "site-footer");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "container");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "row row-cols-2 row-cols-md-4");
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "col mb-3");
        __builder.OpenElement(8, "ul");
        __builder.AddAttribute(9, "class", "list-unstyled mb-0");
        __builder.AddMarkupContent(10, "<li>Security</li>\n                    ");
        __builder.OpenElement(11, "li");
        __builder.OpenElement(12, "a");
        __builder.AddAttribute(13, "href", new TermsOfServiceRoute().RelativeUri);
        __builder.AddContent(14, "Terms");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(15, "\n                    ");
        __builder.OpenElement(16, "li");
        __builder.OpenElement(17, "a");
        __builder.AddAttribute(18, "href", new PrivacyRoute().RelativeUri);
        __builder.AddContent(19, "Privacy");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(20, "\n                    ");
        __builder.OpenElement(21, "li");
        __builder.OpenElement(22, "a");
        __builder.AddAttribute(23, "href", new GdprRoute().RelativeUri);
        __builder.AddContent(24, "GDPR");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(25, "\n                    ");
        __builder.OpenElement(26, "li");
        __builder.OpenElement(27, "a");
        __builder.AddAttribute(28, "href", new DataProcessingAgreementRoute().RelativeUri);
        __builder.AddContent(29, "DPA");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(30, "\n                    ");
        __builder.OpenElement(31, "li");
        __builder.OpenElement(32, "a");
        __builder.AddAttribute(33, "href", "#");
        // Calls the page script function reopenCookieConsent; the function must exist on the host
        // page or the click throws a JS interop error.
        __builder.AddAttribute<MouseEventArgs>(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ReopenCookieConsent)));
        // Stops the "#" href from navigating or scrolling so the click only reopens the consent
        // dialog.
        __builder.AddEventPreventDefaultAttribute(35, "onclick", true);
        __builder.AddContent(36, "Cookie preferences");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(37, "\n            ");
        __builder.OpenElement(38, "div");
        __builder.AddAttribute(39, "class", "col mb-3");
        __builder.OpenElement(40, "ul");
        __builder.AddAttribute(41, "class", "list-unstyled mb-0");
        __builder.OpenElement(42, "li");
        __builder.OpenElement(43, "a");
        __builder.AddAttribute(44, "href", new IndexRoute().RelativeUri);
        __builder.AddContent(45, "Features");
        __builder.CloseElement();
        __builder.CloseElement();
        // The Pricing link renders only when payments are enabled in client settings; the sequence
        // numbers inside stay fixed either way.
        if (ClientAppSettings.PaymentsEnabled)
        {
            __builder.OpenElement(46, "li");
            __builder.OpenElement(47, "a");
            __builder.AddAttribute(48, "href", new PricingRoute().RelativeUri);
            __builder.AddContent(49, "Pricing");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.OpenElement(50, "li");
        __builder.OpenElement(51, "a");
        __builder.AddAttribute(52, "href", new BlogRoute().RelativeUri);
        __builder.AddContent(53, "Blog");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(54, "\n                    ");
        __builder.OpenElement(55, "li");
        __builder.OpenElement(56, "a");
        __builder.AddAttribute(57, "href", SupportEmailHref);
        __builder.AddContent(58, "Help & Support");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(59, "\n            ");
        __builder.OpenElement(60, "div");
        __builder.AddAttribute(61, "class", "col mb-3");
        __builder.OpenElement(62, "ul");
        __builder.AddAttribute(63, "class", "list-unstyled mb-0");
        __builder.OpenElement(64, "li");
        __builder.OpenElement(65, "a");
        // Opens in a new tab so the user keeps the app open.
        __builder.AddAttribute(66, "target", "_blank");
        __builder.AddAttribute(67, "href", ApiUri);
        __builder.AddContent(68, "API");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(69, "\n                    ");
        __builder.AddMarkupContent(70, "<li><a target=\"_blank\" href=\"https://YOUR_STATUS_PAGE_ID.montastic.io/\">Service status</a></li>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(71, "\n            ");
        __builder.OpenElement(72, "div");
        __builder.AddAttribute(73, "class", "col mb-3");
        __builder.OpenElement(74, "ul");
        __builder.AddAttribute(75, "class", "list-unstyled mb-0");
        __builder.OpenElement(76, "li");
        __builder.AddContent(77, "© 2020-");
        // Uses the browser's local clock, so the end year follows the user's device date.
        __builder.AddContent(78, DateTime.Today.Year);
        __builder.CloseElement();
        __builder.AddMarkupContent(79, "\n                    ");
        __builder.OpenElement(80, "li");
        __builder.AddContent(81, CompanyInformation.LegalName);
        __builder.CloseElement();
        __builder.AddMarkupContent(82, "\n                    ");
        __builder.OpenElement(83, "li");
        __builder.AddContent(84, "ABN ");
        __builder.AddContent(85, CompanyInformation.ABN);
        __builder.CloseElement();
        __builder.AddMarkupContent(86, "\n                    ");
        __builder.OpenElement(87, "li");
        __builder.AddContent(88, "ACN ");
        __builder.AddContent(89, CompanyInformation.ACN);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(90, "\n        ");
        __builder.OpenElement(91, "div");
        __builder.AddAttribute(92, "class", "text-center version-info");
        // Version and commit are rendered next to each other, which helps match a support report
        // to a build.
        __builder.AddContent(93, ApplicationInfo.AssemblyVersion);
        __builder.AddMarkupContent(94, "\n            ");
        __builder.AddContent(95, ApplicationInfo.CommitHash);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    private async Task ReopenCookieConsent()
    {
        await JsRuntime.InvokeVoidAsync("reopenCookieConsent");
    }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Inject]
    private ClientAppSettings ClientAppSettings { get; set; }
}
