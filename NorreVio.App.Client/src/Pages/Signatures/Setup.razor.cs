/*
 * Renders the setup page for one signature: a live preview of its embed snippet, a copy button,
 * links that hand a setup prompt to three AI assistants, per-client manual steps and a short
 * explanation. The signature is never held in a field; each render reads it from
 * SignatureStateStore by PersonId and SignatureId and recomputes Snippet and AssistantPrompt from
 * it. OnInitialized subscribes to the store's change event, and OnSignatureChanged re-renders only
 * for the signature in the route.
 */
namespace NorreVio.App.Client.Pages.Signatures;

using System.ComponentModel.DataAnnotations;
using Api.Contracts.Person.Signatures;
using Api.Contracts.Validation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Common.Configuration;
using Common.SignatureSnippetGeneration;
using Infrastructure.State;
using Shared;

[Route("/person/{personId:guid}/signatures/{signatureId:guid}/setup")]
[Authorize]
public class Setup : SafeComponentBase
{
    string Snippet => SignatureSnippet.For(Signature.Src, Signature.Href);

    [Inject] protected ApiEndpointConfiguration ApiEndpointConfiguration { get; set; } = null!;

    /// <summary>
    /// Combines the signature name with the configured API endpoint; the same prompt text is passed
    /// to all three assistant link builders.
    /// </summary>
    string AssistantPrompt => AssistantSetupLinks.Prompt(Signature.Name, ApiEndpointConfiguration.Endpoint);

    [Inject] protected SignatureStateStore SignatureStateStore { get; set; } = null!;

    [Required] public SignatureReadDto Signature => SignatureStateStore.Signature(PersonId, SignatureId);

    [Parameter, Required, NotDefault] public Guid PersonId { get; set; }
    [Parameter, Required, NotDefault] public Guid SignatureId { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Passes the subscribe step together with the exact inverse that removes the same handler,
        // so the page's event subscription has a matching removal.
        DoNowThen.UndoOnDispose(() => { SignatureStateStore.SignatureChanged += OnSignatureChanged; },
                                () => { SignatureStateStore.SignatureChanged -= OnSignatureChanged; });
    }

    void OnSignatureChanged(SignatureReadDto signature)
    {
        // The event carries whichever signature changed, so changes to other signatures are
        // ignored; the argument itself is not used because the next render reads the signature
        // from the store again.
        if (signature.Id != SignatureId) return;

        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Halves the snippet preview on screens 640px wide or narrower so a wide signature fits;
        // the selector relies on the snippet element's id set further down.
        builder.AddMarkupContent(0, "<style type=\"text/css\">@media (max-width: 640px) {\n        #snippet {\n            transform: scale(0.5, 0.5);\n        }\n    }\n\n</style>\n\n");

        builder.OpenComponent<PageHeader>(1);
        builder.AddComponentParameter(2, "Value", "Set up your email");
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "container");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-md-12");
        builder.AddMarkupContent(9, "<h3>Preview</h3>");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-flex justify-content-center");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "id", "snippet");
        builder.AddAttribute(14, "class", "d-compact");
        // MarkupString inserts the snippet as raw HTML rather than escaped text, so the preview
        // shows the signature as it will look and the copy button copies real markup.
        builder.AddContent(15, new MarkupString(Snippet));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The data-clipboard attributes point at #snippet, so the copy takes the rendered preview
        // element; renaming that id breaks copying.
        builder.AddMarkupContent(16, "<div class=\"row\"><div class=\"col-md-12\"><div class=\"d-flex justify-content-center\"><button type=\"button\" class=\"btn btn-primary m-3\" data-clipboard-action=\"copy\" data-clipboard-target=\"#snippet\">Copy to clipboard</button></div></div></div>");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "row");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "col-md-12");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "d-flex justify-content-center flex-wrap");
        RenderAssistantLink(builder, AssistantSetupLinks.ChatGpt(AssistantPrompt), "Use ChatGPT");
        RenderAssistantLink(builder, AssistantSetupLinks.Claude(AssistantPrompt), "Use Claude");
        RenderAssistantLink(builder, AssistantSetupLinks.Gemini(AssistantPrompt), "Use Gemini");
        builder.CloseElement();
        builder.AddMarkupContent(23, "<p class=\"text-center text-muted\">Or let an AI assistant help you set up your email client.</p>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "row");
        foreach (var instructions in SignatureClientSetupInstructions.All)
        {
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-md-6");
            builder.OpenElement(28, "h3");
            // Example: a client named "Any other email client" gets the heading "Setting up
            // manually"; any other name, such as "Webmail", gets "Setting up with Webmail".
            builder.AddContent(29, instructions.Client == "Any other email client"
                                       ? "Setting up manually"
                                       : "Setting up with " + instructions.Client);
            builder.CloseElement();
            builder.OpenElement(30, "ol");
            // An index loop rather than foreach because ReferenceStep is compared against the
            // zero-based step number.
            for (var step = 0; step < instructions.Steps.Length; step++)
            {
                builder.OpenElement(31, "li");
                builder.AddContent(32, instructions.Steps[step]);
                // The link goes inside the matching step's list item, after its text; with
                // ReferenceStep 1 it follows the second step. Without a ReferenceUrl no link is
                // drawn on any step.
                if (instructions.ReferenceUrl is not null && instructions.ReferenceStep == step)
                {
                    builder.OpenElement(33, "a");
                    builder.AddAttribute(34, "target", "_blank");
                    builder.AddAttribute(35, "href", instructions.ReferenceUrl);
                    builder.AddContent(36, instructions.ReferenceUrl);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(37, "<div class=\"row\"><div class=\"col-sm-12\"><h3>What's going on here?</h3>\n            <p>\n                You'll only have to do this <strong>once per email account</strong> you have. The idea is that the signature you've just pasted loads from NorreVio every time someone views it.\n            </p>\n            <p>\n                For ever after, you can manage all your signatures from NorreVio without going near your email settings. That means that if you change it on NorreVio it will change everywhere, all at once.\n            </p></div></div>");

        builder.CloseElement();
    }

    /// <summary>
    /// Uses sequence numbers from 100 so they stay apart from the page's own 0 to 37 range; rel
    /// noopener keeps the new tab from reaching this page through window.opener.
    /// </summary>
    static void RenderAssistantLink(RenderTreeBuilder builder, string href, string text)
    {
        builder.OpenElement(100, "a");
        builder.AddAttribute(101, "class", "btn btn-outline-primary m-1");
        builder.AddAttribute(102, "target", "_blank");
        builder.AddAttribute(103, "rel", "noopener");
        builder.AddAttribute(104, "href", href);
        builder.AddContent(105, text);
        builder.CloseElement();
    }
}
