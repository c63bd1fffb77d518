/*
 * A Blazor component that edits a custom template's name, description and Liquid HTML, and shows a
 * live preview alongside. It builds its render tree by hand: an EditForm holds a signature
 * selector, a SignaturePreview fed with the current template HTML and a field dictionary, two text
 * inputs, a textarea and a submit button. The preview uses the selected signature's fields; for
 * the placeholder entry it uses dummy fields plus a "{{name}}" token for each variable found in
 * the HTML. On initialization it subscribes to the signature store's change and departure events,
 * with the removal registered through DoNowThen.UndoOnDispose, and re-renders only for the
 * logged-in person's signatures.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Services;
using NorreVio.App.Client.Shared;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Common.SignatureHtmlGeneration;
using NorreVio.Common.ExtensionMethods;
using NorreVio.Common.SignatureFields;

namespace NorreVio.App.Client.Pages.Templates
{
    /// <summary>
    /// The editor for creating or editing <see cref="CustomTemplateEditModel"/>s.
    /// </summary>
    public class TemplateEditor : SafeComponentBase
    {
        [Inject]
        protected SignatureStateStore SignatureStateStore { get; set; }

        [Inject]
        protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; }

        [Inject]
        protected ISignatureHtmlGenerator SignatureHtmlGenerator { get; set; }

        [Inject]
        protected DummySignatureFieldsProvider DummySignatureFieldsProvider { get; set; }

        /// <summary>
        /// The model (<see cref="CustomTemplateEditModel"/>) to bind to this component.
        /// </summary>
        [Parameter, Required]
        public CustomTemplateEditModel EditModel { get; set; }

        /// <summary>
        /// A function to call when the form is submitted and valid.
        /// </summary>
        [Parameter, Required]
        public Func<Task> OnValidSubmit { get; set; }

        /// <summary>
        /// The text to put on the form submit button.
        /// </summary>
        [Parameter, Required]
        public string SubmitButtonText { get; set; }

        /// <summary>
        /// Reads the provider's Value on every access, so each preview rebuild sees whatever the
        /// provider currently holds.
        /// </summary>
        [Required]
        public DummySignatureFields DummySignatureFields => DummySignatureFieldsProvider.Value;

        /// <summary>
        /// A set of fields that need to be replaced in the html, to which we have placeholders (a dummy) to show placeholders in the preview
        /// until we have a signature instance to use to show the actual value of each field instead e.g. {{Name}}.
        /// </summary>
        public IDictionary<string, string> UnpopulatedPreviewFields
        {
            get
            {
                // ToDictionary builds a new dictionary, so the TryAdd calls below never write into
                // the provider's Fields.
                var dict = DummySignatureFields.Fields.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                // A null EditModel or null Html is scanned as an empty string.
                var previewVariables = SignatureHtmlGenerator.ExtractVariableNames(EditModel?.Html ?? string.Empty);
                foreach (var variable in previewVariables)
                {
                    // TryAdd keeps the dummy value when a template variable shares a dummy field's
                    // name; any other variable maps to itself wrapped in double braces. For
                    // example, a variable "Department" gives "{{Department}}", because each "{{"
                    // or "}}" in the interpolated string emits one brace.
                    dict.TryAdd(variable, $"{{{{{variable}}}}}");
                }
                return dict;
            }
        }

        /// <summary>
        /// Falls back to the unpopulated fields when no entry matches SelectedSignatureId, for
        /// example after the selected signature has left the store.
        /// </summary>
        public IDictionary<string, string> PopulatedPreviewFields => SelectedSignature?.Fields ?? UnpopulatedPreviewFields;

        /// <summary>
        /// All-empty ids mean this entry can only be selected through Guid.Empty, and it carries
        /// the unpopulated preview fields so choosing it previews with placeholders, and the
        /// template's own variables as their tokens.
        /// </summary>
        SignatureReadDto DummySignature => new(Guid.Empty, Guid.Empty, string.Empty, "(Use placeholder tokens)", string.Empty, Guid.Empty, Guid.Empty,
            UnpopulatedPreviewFields.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
            new Uri("https://example.com/signature"), new Uri("https://example.com/signature.png"), false);

        /// <summary>
        /// Rebuilt on every access with the placeholder entry first, then the store's signatures,
        /// so DummySignature and its fields are recomputed from the current Html each time.
        /// </summary>
        IReadOnlyCollection<SignatureReadDto> Signatures => Enumerable.Empty<SignatureReadDto>().Concat([DummySignature]).Concat(SignatureStateStore.Signatures).ToArray();

        /// <summary>
        /// Starts at Guid.Empty, which matches the placeholder entry.
        /// </summary>
        Guid SelectedSignatureId { get; set; }

        /// <summary>
        /// Rebuilds Signatures on each call; returns null when the id is no longer among them.
        /// </summary>
        SignatureReadDto SelectedSignature => Signatures.Where(s => s.Id == SelectedSignatureId).FirstOrDefault();

        /// <summary>
        /// Joins every built-in field but the last with ", ", then appends " and " plus the last.
        /// Three fields A, B and C give "{{A}}, {{B}} and {{C}}".
        /// </summary>
        string StockPlaceholderText => "You can use stock placeholders like " + (FieldMetadata.BuiltInFields[..^1].Select(f => $"{{{{{f.Name}}}}}").StringJoin(", ")) + $" and {{{{{FieldMetadata.BuiltInFields.Last().Name}}}}}.";

        /// <summary>
        /// Initialize component state.
        /// </summary>
        protected override void OnInitialized()
        {
            // Each subscription is paired with its removal, so the handlers are detached along
            // with the component.
            DoNowThen.UndoOnDispose(
                    () => SignatureStateStore.SignatureChanged += OnSignatureChanged,
                    () => SignatureStateStore.SignatureChanged -= OnSignatureChanged);
            DoNowThen.UndoOnDispose(
                () => SignatureStateStore.SignatureDeparted += OnSignatureDeparted,
                () => SignatureStateStore.SignatureDeparted -= OnSignatureDeparted);
        }

        void OnSignatureDeparted(SignatureReadDto signature)
        {
            // Events for other people's signatures are ignored, so they cause no re-render.
            if (signature.PersonId != LoggedInPersonStateStore.LoggedInPersonId) return; // only interested in our own signatures
            StateHasChanged();
        }

        void OnSignatureChanged(SignatureReadDto signature)
        {
            // Same filter as OnSignatureDeparted; a change to one of our signatures re-renders so
            // the selector list and preview fields reflect it.
            if (signature.PersonId != LoggedInPersonStateStore.LoggedInPersonId) return; // only interested in our own signatures
            StateHasChanged();
        }

        /// <summary>
        /// React to new parameters.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Picks a default only once; a later parameter update keeps the user's choice. Because
            // the placeholder entry is always first and has Guid.Empty, this leaves the id at
            // Guid.Empty, which still matches that entry and its placeholder fields.
            if (SelectedSignatureId == Guid.Empty)
            {
                SelectedSignatureId = Signatures.Select(s => s.Id).FirstOrDefault();
            }
            // Requests a render so the preview picks up the new EditModel and submit text.
            StateHasChanged();
        }

        /// <summary>
        /// Render the edit form with its preview, fields and submit button.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed literals, one per frame, which the diff uses to match
            // frames between renders; any new frame needs its own distinct number.
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "Model", EditModel);
            // EditForm calls this only after validation passes. Creating it with this as receiver
            // re-renders the component once the returned task completes.
            builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // The EditContext argument is not used; the content is the same for every render.
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        void BuildFormContent(RenderTreeBuilder builder)
        {
            // Applies the data-annotation attributes on EditModel when the form validates.
            builder.OpenComponent<DataAnnotationsValidator>(4);
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\n\n    ");

            // Preview
            builder.AddMarkupContent(6, "<h2>Preview</h2>\n    ");
            builder.OpenComponent<FormField>(7);
            builder.AddComponentParameter(8, "Id", "signatureToPreview");
            builder.AddComponentParameter(9, "Label", "Choose a signature to preview using this template");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<SignatureSelector>(11);
                field.AddComponentParameter(12, "Id", "signatureToPreview");
                field.AddComponentParameter(13, "Signatures", Signatures);
                // The selector's current value; together with SignatureIdChanged below this is a
                // hand-written two-way binding.
                field.AddComponentParameter(14, "SignatureId", SelectedSignatureId);
                field.AddComponentParameter(15, "SignatureIdChanged",
                    EventCallback.Factory.Create<Guid>(this, (Guid value) => SelectedSignatureId = value));
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(16, "\n    ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "mb-3");
            builder.OpenComponent<SignaturePreview>(19);
            builder.AddComponentParameter(20, "TemplateHtml", EditModel.Html);
            // PopulatedPreviewFields is evaluated here on each render, after any edit to Html or
            // change of selection.
            builder.AddComponentParameter(21, "Fields", PopulatedPreviewFields);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n\n    ");

            // Name and description
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "row");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-sm-12");

            builder.OpenComponent<FormField>(27);
            builder.AddComponentParameter(28, "Id", "name");
            builder.AddComponentParameter(29, "Label", "Template name");
            // Points the FormField at EditModel.Name so validation messages for that property
            // appear under this field.
            builder.AddComponentParameter(30, "ValidationFor", (Expression<Func<object>>)(() => EditModel.Name));
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<InputText>(32);
                field.AddComponentParameter(33, "Id", "name");
                field.AddComponentParameter(34, "class", "form-control");
                field.AddComponentParameter(35, "Value", EditModel.Name);
                field.AddComponentParameter(36, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, (string value) => EditModel.Name = value));
                // InputText needs ValueExpression to identify which model property it edits, so
                // the EditContext can track and validate it.
                field.AddComponentParameter(37, "ValueExpression", (Expression<Func<string>>)(() => EditModel.Name));
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(38, "\n\n            ");

            builder.OpenComponent<FormField>(39);
            builder.AddComponentParameter(40, "Id", "description");
            builder.AddComponentParameter(41, "Label", "Template description");
            builder.AddComponentParameter(42, "ValidationFor", (Expression<Func<object>>)(() => EditModel.Description));
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<InputText>(44);
                field.AddComponentParameter(45, "Id", "description");
                field.AddComponentParameter(46, "class", "form-control");
                field.AddComponentParameter(47, "Value", EditModel.Description);
                field.AddComponentParameter(48, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, (string value) => EditModel.Description = value));
                field.AddComponentParameter(49, "ValueExpression", (Expression<Func<string>>)(() => EditModel.Description));
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(50, "\n\n            ");

            builder.OpenElement(51, "p");
            builder.AddAttribute(52, "class", "form-text");
            builder.AddContent(53, "Templates are rendered ");
            // The width comes from the shared TemplateDto constant, not a literal, so the help
            // text follows any change to it.
            builder.AddContent(54, TemplateDto.RenderWidth);
            builder.AddContent(55, " pixels wide and as tall as their content.");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(56, "\n\n    ");

            // Template text and help
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "row");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "col-sm-9");
            builder.OpenComponent<FormField>(61);
            builder.AddComponentParameter(62, "Id", "html");
            builder.AddComponentParameter(63, "Label", "Liquid template");
            builder.AddAttribute(64, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenElement(65, "textarea");
                field.AddAttribute(66, "id", "html");
                field.AddAttribute(67, "class", "form-control template-html-input");
                // BindConverter formats the current Html for the value attribute; a null Html
                // gives an empty textarea.
                field.AddAttribute(68, "value", BindConverter.FormatValue(EditModel.Html));
                field.AddAttribute(69, "oninput",
                    EventCallback.Factory.CreateBinder(this, (string value) => EditModel.Html = value, EditModel.Html));
                // Tells the renderer that the input event updates the value attribute, so the
                // renderer can keep its copy of value in step with what the browser shows.
                field.SetUpdatesAttributeName("value");
                field.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(70, "\n        ");
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "col-sm-3");
            builder.AddMarkupContent(73, "<p><strong>Type or paste a Liquid template (HTML with placeholders) into this text box.</strong></p>\n            ");
            builder.OpenElement(74, "p");
            // Built from FieldMetadata.BuiltInFields, so the help text lists whatever built-in
            // fields exist.
            builder.AddContent(75, StockPlaceholderText);
            builder.CloseElement();
            builder.AddMarkupContent(76, "\n            ");
            builder.AddMarkupContent(77, "<p>\n                You can also use any custom placeholders you've defined in your own signatures, e.g. {{Department}}, {{Pronoun}}, {{FaxNumber}} and so on.\n            </p>\n            ");
            builder.AddMarkupContent(78, "<p>\n                This is a <a target=\"_blank\" href=\"https://github.com/Shopify/liquid/wiki/Liquid-for-Designers\">Liquid </a> template\n                rendered using <a target=\"_blank\" href=\"https://github.com/dotliquid/dotliquid\">DotLiquid</a>. All of the usual\n                Liquid filters are available to use.\n            </p>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(79, "\n\n    ");

            // Submit
            builder.OpenComponent<BlockButtons>(80);
            // The submit button goes in the block's Right fragment.
            builder.AddAttribute(81, "Right", (RenderFragment)(buttons =>
            {
                buttons.OpenElement(82, "button");
                buttons.AddAttribute(83, "role", "button");
                // Being a submit button inside the EditForm, clicking it runs validation and then
                // OnValidSubmit.
                buttons.AddAttribute(84, "type", "submit");
                buttons.AddAttribute(85, "class", "btn btn-primary");
                buttons.AddContent(86, SubmitButtonText);
                buttons.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
