/*
 * Renders the profile page that lists the logged-in person's email addresses and holds a form for
 * registering another one. The person is read from LoggedInPersonStateStore each time it is
 * needed. A handler on the store's LoggedInPersonChanged event re-renders the page when the person
 * changes. Submitting the form sends a registration command that carries the person's id and the
 * typed address, then reports the outcome through an alert. One Busy instance is passed to the
 * submit button for the duration of each request.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.EmailAddresses;
using NorreVio.Api.Contracts.Person;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Profile.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages.Profile;

namespace NorreVio.App.Client.Pages.Profile;

[Route("profile/email-addresses")]
[Authorize]
[Layout(typeof(ProfileLayout))]
public class EmailAddresses : SafeComponentBase
{
    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;
    [Inject] protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = null!;

    /// <summary>
    /// Reads through to the store on every access, so renders always use the current logged-in
    /// person rather than a stored copy.
    /// </summary>
    [Required] public PersonReadDto Person => LoggedInPersonStateStore.LoggedInPerson;

    /// <summary>
    /// Rebuilt and sorted by address on every access using the default string comparer. For
    /// example, "b@x" and "a@x" are listed as a@x then b@x. BuildRenderTree enumerates it once per
    /// render.
    /// </summary>
    [Required]
    public IReadOnlyCollection<EmailAddressDto> EmailAddressList => 
        Person.EmailAddresses.OrderBy(ea => ea.Address).ToArray();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The subscribe action is paired with its matching removal so the store's event is
        // detached along with the component, using the same method group.
        DoNowThen.UndoOnDispose(
            () => { LoggedInPersonStateStore.LoggedInPersonChanged += OnLoggedInPersonChanged; },
            () => { LoggedInPersonStateStore.LoggedInPersonChanged -= OnLoggedInPersonChanged; });
    }

    /// <summary>
    /// The event argument is ignored because Person and EmailAddressList read the store directly;
    /// only a re-render is needed.
    /// </summary>
    private void OnLoggedInPersonChanged(PersonReadDto person) => StateHasChanged();

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // OnParametersSet runs before the first render, so the command carries the person id
        // before the form can be submitted.
        _command.PersonId = Person.PersonId;
    }

    private Busy Busy { get; } = new();

    /// <summary>
    /// Acts as the form model: DataAnnotationsValidator validates it and InputText writes into its
    /// EmailAddress, so this single instance holds the typed text across renders.
    /// </summary>
    private readonly RegisterEmailAddressCommandV1 _command = new();

    private async Task SubmitAddEmailAddressForm()
    {
        // No cancellation is used, so the request runs to completion even if the user leaves the
        // page.
        var cancellationToken = CancellationToken.None;
        // The busy scope lasts until the method returns, covering both the success alert and the
        // error path.
        using var _ = Busy.Start("Sending verification email...");

        try
        {
            await ApiClient.Do(_command, cancellationToken);
            AlertCollection.Notify(Severity.Information, $"A confirmation email has been sent to {_command.EmailAddress}. Please click the link to confirm your address.");
            // Clearing only after success empties the input on the next render, while a failed
            // attempt keeps the address so it can be corrected.
            _command.EmailAddress = string.Empty;
        }
        catch (Exception e)
        {
            // Errors are shown as an alert and not rethrown, so the submit handler always
            // completes normally.
            AlertCollection.Notify(Severity.Error, e.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "Email addresses");
        builder.AddComponentParameter(2, "Divider", true);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "table-responsive text-nowrap");
        builder.OpenElement(6, "table");
        builder.AddAttribute(7, "class", "table table-hover signature-list-preview");
        builder.AddMarkupContent(8, "<thead><tr><th scope=\"col\">Email address</th>\n                <th scope=\"col\">Managed by</th>\n                <th scope=\"col\" class=\"text-center\">Shared?</th>\n                <th scope=\"col\">Actions</th></tr></thead>\n        ");
        builder.OpenElement(9, "tbody");
        foreach (var emailAddress in EmailAddressList)
        {
            builder.OpenElement(10, "tr");
            // Keying rows by address id keeps each row's identity when the sorted order changes.
            builder.SetKey(emailAddress.Id);

            builder.OpenElement(11, "td");
            builder.AddContent(12, emailAddress.Address);
            builder.CloseElement();
            builder.AddMarkupContent(13, "\n                    ");

            builder.OpenElement(14, "td");
            // An address whose OwnedBy equals the person's id shows "You"; any other owner shows
            // "Organisation".
            builder.AddContent(15, emailAddress.OwnedBy == Person.PersonId ? "You" : "Organisation");
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n                    ");

            builder.OpenElement(17, "td");
            builder.AddAttribute(18, "class", "text-center");
            builder.OpenElement(19, "input");
            builder.AddAttribute(20, "type", "checkbox");
            builder.AddAttribute(21, "class", "form-check-input");
            // Disabled, so the checkbox only displays IsSharedMailbox and cannot be changed here.
            builder.AddAttribute(22, "disabled");
            builder.AddAttribute(23, "checked", emailAddress.IsSharedMailbox);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\n                    ");

            builder.OpenElement(25, "td");
            builder.OpenElement(26, "a");
            builder.AddAttribute(27, "href", new EmailAddressRoute(emailAddress.Id).RelativeUri);
            builder.AddContent(28, "Manage");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(29, "\n\n");

        builder.OpenComponent<EditForm>(30);
        builder.AddComponentParameter(31, "Model", _command);
        // EditForm invokes this only after validation passes, so invalid input shows messages and
        // sends nothing.
        builder.AddComponentParameter(32, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitAddEmailAddressForm));
        builder.AddAttribute(33, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(34);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(35, "\n\n    ");

            formBuilder.OpenComponent<FormField>(36);
            formBuilder.AddComponentParameter(37, "Id", "emailAddress");
            formBuilder.AddComponentParameter(38, "Label", "Add an email address");
            formBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<InputText>(40);
                fieldBuilder.AddComponentParameter(41, "Id", "emailAddress");
                fieldBuilder.AddComponentParameter(42, "type", "email");
                fieldBuilder.AddComponentParameter(43, "class", "form-control");
                fieldBuilder.AddComponentParameter(44, "Value", _command.EmailAddress);
                fieldBuilder.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _command.EmailAddress = value; }));
                // The expression identifies _command.EmailAddress as the bound field, so
                // validation messages attach to this input.
                fieldBuilder.AddComponentParameter(46, "ValueExpression", (Expression<Func<string>>)(() => _command.EmailAddress));
                fieldBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(47, "\n\n    ");

            formBuilder.OpenComponent<BlockButtons>(48);
            formBuilder.AddAttribute(49, "Right", (RenderFragment)(buttonsBuilder =>
            {
                buttonsBuilder.OpenComponent<BusyButton>(50);
                buttonsBuilder.AddComponentParameter(51, "Busy", Busy);
                buttonsBuilder.AddComponentParameter(52, "type", "submit");
                buttonsBuilder.AddComponentParameter(53, "class", "btn btn-primary");
                buttonsBuilder.AddAttribute(54, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(55, "Send verification email");
                }));
                buttonsBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
