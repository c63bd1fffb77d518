/*
 * Renders a page where a signed-in user asks for another account to be merged into the current
 * one, by having a confirmation email sent to that other account's address. The render tree shows
 * explanatory text and then an EditForm whose model is the same command object that is later sent,
 * so the email field writes straight into the request. When the form validates,
 * SubmitConsolidateForm sends the command through the API client, reports the outcome as an alert
 * and resets the form only on success. One Busy instance is shared by the submit method and the
 * submit button, and the checkbox field feeds the button's ShouldDisable condition.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Person;
using NorreVio.App.Client.Pages.Profile.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;

namespace NorreVio.App.Client.Pages.Profile;

[Route("profile/consolidate")]
[Authorize]
[Layout(typeof(ProfileLayout))]
public class Consolidate : SafeComponentBase
{
        [Inject] protected IApiClient ApiClient { get; set; } = default!;
        [Inject] protected IAlertCollection AlertCollection { get; set; } = default!;

        /// <summary>
        /// Shared with the BusyButton below, so the button and the submit method refer to the same
        /// Busy object.
        /// </summary>
        private Busy Busy { get; } = new();
        /// <summary>
        /// Serves as both the EditForm model and the API request, so the value bound to the email
        /// input is exactly what gets sent.
        /// </summary>
        private readonly ConsolidateAccountCommandV1 _command = new();
        /// <summary>
        /// Backs the confirmation checkbox and starts false, so the submit button's ShouldDisable
        /// condition is true until the user ticks it.
        /// </summary>
        private bool _understood;

        /// <summary>
        /// Runs only through the form's OnValidSubmit callback, after data annotation validation of
        /// the command has passed.
        /// </summary>
        private async Task SubmitConsolidateForm()
        {
                // The using declaration disposes the busy scope when the method exits, whether the
                // call succeeds or throws.
                using var _ = Busy.Start("Sending confirmation email...");

                try
                {
                        await ApiClient.Do(_command);
                        AlertCollection.Notify(Severity.Information,
                                $"A confirmation email has been sent to {_command.EmailAddress}. Please click the link in it to merge the accounts.");
                        // Clearing the address and the checkbox only after a successful call
                        // resets the form for another request; on failure both are kept so the
                        // user can retry without retyping.
                        _command.EmailAddress = string.Empty;
                        _understood = false;
                }
                catch (Exception ex)
                {
                        // Any failure from the API call, of any exception type, is shown as an
                        // error alert with its message rather than propagating.
                        AlertCollection.Notify(Severity.Error, ex.Message);
                }
        }

        /// <summary>
        /// Each frame has a fixed sequence number that the renderer uses to diff successive
        /// renders, so numbers must stay constant for a given frame.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
                builder.OpenComponent<PageHeader>(0);
                builder.AddComponentParameter(1, "Value", "Merge another account into this one");
                builder.AddComponentParameter(2, "Divider", true);
                builder.CloseComponent();
                builder.AddMarkupContent(3, "\n\n");
                builder.AddMarkupContent(4,
                        "<p>\n    If you have signed in with two different accounts and ended up with two NorreVio accounts, you can merge the other one into this one.\n" +
                        "    This account becomes the account you keep.\n</p>\n\n");
                builder.AddMarkupContent(5,
                        "<p>\n    Everything in the other account moves to this one: its email addresses, signatures, custom templates, organisation memberships and agent\n" +
                        "    connections. You can sign in with either of your email addresses afterwards, and links to signatures from the other account keep working.\n" +
                        "    If both accounts have a signature with the same URL name, the one that moves gets <code>-2</code> added to it. If both accounts belong to the\n" +
                        "    same organisation, you keep the higher role. Your own name, phone number, location and picture are kept, and any of those that you have not\n" +
                        "    filled in are filled from the other account.\n</p>\n\n");
                builder.AddMarkupContent(6,
                        "<p>\n    We will send a confirmation email to the other account's email address. Merging happens when you follow the link in that email, which\n" +
                        "    proves that you own both accounts.\n</p>\n\n");
                builder.AddMarkupContent(7,
                        "<div class=\"alert alert-warning\"><strong>This cannot be undone.</strong> The other account is closed once the accounts are merged.\n</div>\n\n");

                builder.OpenComponent<EditForm>(8);
                builder.AddComponentParameter(9, "Model", _command);
                // EditForm invokes this only when validation succeeds, so an invalid address never
                // reaches SubmitConsolidateForm.
                builder.AddComponentParameter(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitConsolidateForm));
                builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                        // Applies the data annotation attributes declared on the command type to
                        // the form model.
                        formBuilder.OpenComponent<DataAnnotationsValidator>(12);
                        formBuilder.CloseComponent();
                        formBuilder.AddMarkupContent(13, "\n\n    ");

                        formBuilder.OpenComponent<FormField>(14);
                        formBuilder.AddComponentParameter(15, "Id", "emailAddress");
                        formBuilder.AddComponentParameter(16, "Label", "Email address of the other account");
                        formBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                                fieldBuilder.OpenComponent<InputText>(18);
                                fieldBuilder.AddComponentParameter(19, "Id", "emailAddress");
                                fieldBuilder.AddComponentParameter(20, "type", "email");
                                fieldBuilder.AddComponentParameter(21, "class", "form-control");
                                // Value, ValueChanged and ValueExpression together form a two-way
                                // binding; ValueExpression tells the EditContext which model field
                                // this input validates against.
                                fieldBuilder.AddComponentParameter(22, "Value", _command.EmailAddress);
                                fieldBuilder.AddComponentParameter(23, "ValueChanged",
                                        EventCallback.Factory.Create<string>(this, (string value) => _command.EmailAddress = value));
                                fieldBuilder.AddComponentParameter(24, "ValueExpression",
                                        (Expression<Func<string>>)(() => _command.EmailAddress));
                                fieldBuilder.CloseComponent();
                        }));
                        formBuilder.CloseComponent();
                        formBuilder.AddMarkupContent(25, "\n\n    ");

                        formBuilder.OpenElement(26, "div");
                        formBuilder.AddAttribute(27, "class", "mb-3 form-check");
                        formBuilder.OpenElement(28, "input");
                        formBuilder.AddAttribute(29, "id", "understood");
                        formBuilder.AddAttribute(30, "type", "checkbox");
                        formBuilder.AddAttribute(31, "class", "form-check-input");
                        // The checkbox is bound by hand: the current value is written to the
                        // checked attribute and the onchange binder writes the new value back to
                        // _understood.
                        formBuilder.AddAttribute(32, "checked", BindConverter.FormatValue(_understood));
                        formBuilder.AddAttribute(33, "onchange",
                                EventCallback.Factory.CreateBinder(this, (bool value) => _understood = value, _understood));
                        // Marks checked as the attribute the event updates, so the renderer does
                        // not treat the browser's change as a diff conflict.
                        formBuilder.SetUpdatesAttributeName("checked");
                        formBuilder.CloseElement();
                        formBuilder.AddMarkupContent(34, "\n        ");
                        formBuilder.AddMarkupContent(35,
                                "<label for=\"understood\" class=\"form-check-label\">I understand that merging the accounts is permanent and cannot be undone.</label>");
                        formBuilder.CloseElement();
                        formBuilder.AddMarkupContent(36, "\n\n    ");

                        formBuilder.OpenComponent<BlockButtons>(37);
                        formBuilder.AddAttribute(38, "Right", (RenderFragment)(buttonsBuilder =>
                        {
                                buttonsBuilder.OpenComponent<BusyButton>(39);
                                buttonsBuilder.AddComponentParameter(40, "Busy", Busy);
                                // Passed as a delegate that reads the field when called, so it
                                // reflects the current checkbox state rather than the value at
                                // render time.
                                buttonsBuilder.AddComponentParameter(41, "ShouldDisable", new Func<bool>(() => !_understood));
                                buttonsBuilder.AddComponentParameter(42, "type", "submit");
                                buttonsBuilder.AddComponentParameter(43, "class", "btn btn-danger");
                                buttonsBuilder.AddAttribute(44, "ChildContent", (RenderFragment)(contentBuilder =>
                                        contentBuilder.AddContent(45, "Send confirmation email")));
                                buttonsBuilder.CloseComponent();
                        }));
                        formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
        }
}
