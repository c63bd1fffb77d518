/*
 * Renders the site footer as four Bootstrap columns: legal links with a cookie-preferences action,
 * product links, API and service-status links, and the company's name, ABN and ACN. A version line
 * with the assembly version and commit hash follows the columns. The Pricing item appears only
 * when the injected settings enable payments. The support link opens a mail draft whose subject
 * carries an identifier made once for the class, and the cookie link calls page JavaScript instead
 * of navigating.
 */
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

public class Footer : SafeComponentBase
{
    // Per-session, non-sensitive support ticket identifier used for traceability.
    // Not tied to any user, email, or persistent identifier.
    private static readonly string SupportSubject =
        "NorreVio support (Ticket " + Guid.NewGuid().ToString().Split('-')[0] + ")";

    /// <summary>
    /// Supplies the endpoint that ApiUri resolves against.
    /// </summary>
    [Inject]
    protected ApiEndpointConfiguration ApiEndpointConfiguration { get; set; }

    /// <summary>
    /// Resolving "/" against the endpoint keeps only its scheme, host and port, so an endpoint with
    /// path /v1/ yields the same host with path /.
    /// </summary>
    private Uri ApiUri => new Uri(ApiEndpointConfiguration.Endpoint, "/");

    /// <summary>
    /// EscapeDataString turns the subject's spaces into %20, so the whole subject survives as a
    /// single query value in the mailto link.
    /// </summary>
    private string SupportEmailHref => "mailto:support@helpdesk.example?subject=" + Uri.EscapeDataString(SupportSubject);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "footer");
        builder.AddAttribute(1, "class", "site-footer");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "container");
        builder.OpenElement(4, "div");
        // Gives two columns per row on small screens and four from the md breakpoint up, matching
        // the four column divs below.
        builder.AddAttribute(5, "class", "row row-cols-2 row-cols-md-4");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "col mb-3");
        builder.OpenElement(8, "ul");
        builder.AddAttribute(9, "class", "list-unstyled mb-0");
        // Added as raw markup, this is a plain heading item with no link.
        builder.AddMarkupContent(10, "<li>Security</li>\n                    ");
        builder.OpenElement(11, "li");
        builder.OpenElement(12, "a");
        builder.AddAttribute(13, "href", new TermsOfServiceRoute().RelativeUri);
        builder.AddContent(14, "Terms");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(15, "\n                    ");
        builder.OpenElement(16, "li");
        builder.OpenElement(17, "a");
        builder.AddAttribute(18, "href", new PrivacyRoute().RelativeUri);
        builder.AddContent(19, "Privacy");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\n                    ");
        builder.OpenElement(21, "li");
        builder.OpenElement(22, "a");
        builder.AddAttribute(23, "href", new GdprRoute().RelativeUri);
        builder.AddContent(24, "GDPR");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n                    ");
        builder.OpenElement(26, "li");
        builder.OpenElement(27, "a");
        builder.AddAttribute(28, "href", new DataProcessingAgreementRoute().RelativeUri);
        builder.AddContent(29, "DPA");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(30, "\n                    ");
        builder.OpenElement(31, "li");
        builder.OpenElement(32, "a");
        // The href keeps the anchor focusable and styled as a link. The preventDefault below stops
        // the browser from following '#', which would jump to the top of the page.
        builder.AddAttribute(33, "href", "#");
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ReopenCookieConsent));
        builder.AddEventPreventDefaultAttribute(35, "onclick", true);
        builder.AddContent(36, "Cookie preferences");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(37, "\n            ");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "col mb-3");
        builder.OpenElement(40, "ul");
        builder.AddAttribute(41, "class", "list-unstyled mb-0");
        builder.OpenElement(42, "li");
        builder.OpenElement(43, "a");
        builder.AddAttribute(44, "href", new IndexRoute().RelativeUri);
        builder.AddContent(45, "Features");
        builder.CloseElement();
        builder.CloseElement();
        // The Pricing item keeps its fixed sequence numbers, 46 to 49, whether or not it renders,
        // so the diff can tell its insertion or removal apart from changes to the items around it.
        if (ClientAppSettings.PaymentsEnabled)
        {
            builder.OpenElement(46, "li");
            builder.OpenElement(47, "a");
            builder.AddAttribute(48, "href", new PricingRoute().RelativeUri);
            builder.AddContent(49, "Pricing");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenElement(50, "li");
        builder.OpenElement(51, "a");
        builder.AddAttribute(52, "href", new BlogRoute().RelativeUri);
        builder.AddContent(53, "Blog");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(54, "\n                    ");
        builder.OpenElement(55, "li");
        builder.OpenElement(56, "a");
        builder.AddAttribute(57, "href", SupportEmailHref);
        builder.AddContent(58, "Help & Support");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(59, "\n            ");
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "col mb-3");
        builder.OpenElement(62, "ul");
        builder.AddAttribute(63, "class", "list-unstyled mb-0");
        builder.OpenElement(64, "li");
        builder.OpenElement(65, "a");
        builder.AddAttribute(66, "target", "_blank");
        // The Uri object is rendered through its ToString, and target _blank opens the API in a
        // new tab.
        builder.AddAttribute(67, "href", ApiUri);
        builder.AddContent(68, "API");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(69, "\n                    ");
        // Inserted as raw markup, so this anchor is emitted verbatim instead of being built
        // element by element.
        builder.AddMarkupContent(70, "<li><a target=\"_blank\" href=\"https://YOUR_STATUS_PAGE_ID.montastic.io/\">Service status</a></li>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(71, "\n            ");
        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "class", "col mb-3");
        builder.OpenElement(74, "ul");
        builder.AddAttribute(75, "class", "list-unstyled mb-0");
        builder.OpenElement(76, "li");
        builder.AddContent(77, "© 2020-");
        // The upper year comes from the local clock when the footer renders, so it moves forward
        // without a code change.
        builder.AddContent(78, DateTime.Today.Year);
        builder.CloseElement();
        builder.AddMarkupContent(79, "\n                    ");
        builder.OpenElement(80, "li");
        builder.AddContent(81, CompanyInformation.LegalName);
        builder.CloseElement();
        builder.AddMarkupContent(82, "\n                    ");
        builder.OpenElement(83, "li");
        builder.AddContent(84, "ABN ");
        builder.AddContent(85, CompanyInformation.ABN);
        builder.CloseElement();
        builder.AddMarkupContent(86, "\n                    ");
        builder.OpenElement(87, "li");
        builder.AddContent(88, "ACN ");
        builder.AddContent(89, CompanyInformation.ACN);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(90, "\n        ");
        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "text-center version-info");
        // The markup whitespace between the version and the commit hash collapses to a single
        // space in HTML, so both appear on one line.
        builder.AddContent(93, ApplicationInfo.AssemblyVersion);
        builder.AddMarkupContent(94, "\n            ");
        builder.AddContent(95, ApplicationInfo.CommitHash);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task ReopenCookieConsent()
    {
        // InvokeVoidAsync looks up reopenCookieConsent on the page's window object, so the page
        // must define that function globally or the call fails with a JSException.
        await JsRuntime.InvokeVoidAsync("reopenCookieConsent");
    }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    /// <summary>
    /// Injected before the first render, so BuildRenderTree can read PaymentsEnabled on every pass.
    /// </summary>
    [Inject]
    private ClientAppSettings ClientAppSettings { get; set; }
}
