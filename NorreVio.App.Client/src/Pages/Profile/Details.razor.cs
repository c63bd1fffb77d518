/*
 * Renders a profile page where the signed-in person edits their given name, family name, phone
 * number and profile picture URL, then submits the change through the API client. The page keeps
 * one UpdatePersonCommandV1 whose Person is rebuilt from the logged-in person in
 * LoggedInPersonStateStore, once at initialization and again whenever the store raises
 * LoggedInPersonChanged. BuildRenderTree places an EditForm bound to that command, BuildForm lays
 * out the fields, and TextInput and BuildProfilePictureInput build inputs that write straight back
 * into the command's Person. A valid submit runs the command under a Busy scope and reports any
 * failure as an alert.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Person;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Profile.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace NorreVio.App.Client.Pages.Profile;

[Route("/profile/details")]
[Authorize]
[Layout(typeof(ProfileLayout))]
public class Details : SafeComponentBase
{
    [Inject] protected ApiClientSerializer Serializer { get; set; } = default!;
    [Inject] protected IApiClient ApiClient { get; set; } = default!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = default!;
    [Inject] protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = default!;

    /// <summary>
    /// Read from the store on every access, so it reflects the latest logged-in person; the ! only
    /// silences the null warning and does no check.
    /// </summary>
    [Required]
    public PersonReadDto Person { get => LoggedInPersonStateStore.LoggedInPerson!; }

    /// <summary>
    /// Returns whatever Person the command holds now, and RefreshEditModel replaces that object, so
    /// a reference taken earlier will not see later refreshes.
    /// </summary>
    [Required]
    public PersonUpdateDto PersonUpdateDto { get => _command.Person; }

    /// <summary>
    /// The form's model: readonly, so EditForm always receives the same command instance while only
    /// its Person is swapped.
    /// </summary>
    private readonly UpdatePersonCommandV1 _command = new();
    private Busy Busy { get; } = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Passes the subscribe and unsubscribe steps together to DoNowThen.UndoOnDispose, keeping
        // the handler's removal paired with its addition.
        DoNowThen.UndoOnDispose(
            () => { LoggedInPersonStateStore.LoggedInPersonChanged += OnLoggedInPersonChanged; },
            () => { LoggedInPersonStateStore.LoggedInPersonChanged -= OnLoggedInPersonChanged; }
        );

        // Builds the edit model before the first render, because BuildForm reads _command.Person
        // fields directly.
        RefreshEditModel();
    }

    /// <summary>
    /// Any change to the stored person rebuilds the edit model, so edits typed but not yet saved
    /// are discarded.
    /// </summary>
    private void OnLoggedInPersonChanged(PersonReadDto person) => RefreshEditModel();

    private void RefreshEditModel()
    {
        // The serializer's Clone result, cast to PersonUpdateDto, becomes the object the form
        // fields read and write.
        _command.Person = (PersonUpdateDto)Serializer.Clone(Person);
        // InvokeAsync runs the re-render on the component's dispatcher, because the store event
        // may be raised outside the renderer's context.
        InvokeAsync(StateHasChanged);
    }

    private async Task HandleValidSubmit()
    {
        // The using scope ends the busy state when the method leaves, after success or after a
        // caught failure.
        using var busy = Busy.Start("Updating...");

        try
        {
            // With CancellationToken.None the request keeps going even if the user navigates away.
            await ApiClient.Do(_command, CancellationToken.None);
        }
        catch (Exception exc)
        {
            // A failure becomes an error alert carrying the exception message and is not rethrown,
            // so the form keeps what was typed.
            AlertCollection.Notify(Severity.Error, exc.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", "My details");
        builder.AddComponentParameter(2, "Divider", true);
        builder.CloseComponent();

        // EditForm's ChildContent is a RenderFragment<EditContext>; the context is ignored and
        // BuildForm writes the fields.
        builder.OpenComponent<EditForm>(3);
        builder.AddComponentParameter(4, "Model", _command);
        builder.AddComponentParameter(5, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
        builder.CloseComponent();
    }

    private void BuildForm(RenderTreeBuilder builder)
    {
        // Validates the fields from their data annotations, so OnValidSubmit runs only when the
        // model passes.
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        // Each field is a FormField wrapping a TextInput fragment: the setter lambda writes into
        // _command.Person, and the expression names that property so validation messages attach to
        // it.
        builder.OpenComponent<FormField>(1);
        builder.AddComponentParameter(2, "Id", "givenName");
        builder.AddComponentParameter(3, "Label", "Given name");
        builder.AddComponentParameter(4, "ChildContent", TextInput(
            "givenName",
            _command.Person.GivenName,
            value => _command.Person.GivenName = value,
            () => _command.Person.GivenName));
        builder.CloseComponent();

        builder.OpenComponent<FormField>(5);
        builder.AddComponentParameter(6, "Id", "familyName");
        builder.AddComponentParameter(7, "Label", "Family name");
        builder.AddComponentParameter(8, "ChildContent", TextInput(
            "familyName",
            _command.Person.FamilyName,
            value => _command.Person.FamilyName = value,
            () => _command.Person.FamilyName));
        builder.CloseComponent();

        builder.OpenComponent<FormField>(9);
        builder.AddComponentParameter(10, "Id", "phoneNumber");
        builder.AddComponentParameter(11, "Label", "Phone number");
        // Only the phone field passes type and placeholder, so TextInput emits its optional
        // attributes 3 and 4 here and leaves them out for both name fields.
        builder.AddComponentParameter(12, "ChildContent", TextInput(
            "phoneNumber",
            _command.Person.PhoneNumber,
            value => _command.Person.PhoneNumber = value,
            () => _command.Person.PhoneNumber,
            type: "tel",
            placeholder: "+61 4xx xxx xxx"));
        builder.CloseComponent();

        builder.OpenComponent<FormField>(13);
        builder.AddComponentParameter(14, "Id", "profilePictureUrl");
        builder.AddComponentParameter(15, "Label", "Profile picture URL");
        builder.AddComponentParameter(16, "ChildContent", (RenderFragment)BuildProfilePictureInput);
        builder.CloseComponent();

        // The submit button sits in the Right slot of BlockButtons and gets the same Busy that
        // HandleValidSubmit starts.
        builder.OpenComponent<BlockButtons>(17);
        builder.AddComponentParameter(18, "Right", (RenderFragment)(right =>
        {
            right.OpenComponent<BusyButton>(0);
            right.AddComponentParameter(1, "Busy", Busy);
            right.AddComponentParameter(2, "type", "submit");
            right.AddComponentParameter(3, "class", "btn btn-primary");
            right.AddComponentParameter(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save")));
            right.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<ValidationSummary>(19);
        builder.CloseComponent();
    }

    /// <summary>
    /// Captures value when called, and BuildForm calls it on every render, so the value is current.
    /// ValueChanged wraps setValue in an EventCallback bound to this component, so each edit also
    /// re-renders it. InputText needs ValueExpression to identify the field it edits.
    /// </summary>
    private RenderFragment TextInput(
        string id,
        string? value,
        Action<string?> setValue,
        Expression<Func<string?>> valueExpression,
        string? type = null,
        string? placeholder = null) => builder =>
    {
        builder.OpenComponent<InputText>(0);
        builder.AddComponentParameter(1, "Id", id);
        builder.AddComponentParameter(2, "class", "form-control");
        // The optional attributes keep the fixed sequence numbers 3 and 4, so leaving one out does
        // not shift the numbers the diff uses for the rest.
        if (type != null)
            builder.AddComponentParameter(3, "type", type);
        if (placeholder != null)
            builder.AddComponentParameter(4, "placeholder", placeholder);
        builder.AddComponentParameter(5, "Value", value);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string?>(this, setValue));
        builder.AddComponentParameter(7, "ValueExpression", valueExpression);
        builder.CloseComponent();
    };

    /// <summary>
    /// Puts a preview image beside an InputUri in one input group. The img src reads
    /// ProfilePictureUrl, so once ValueChanged stores a new Uri, the next render shows the new
    /// picture.
    /// </summary>
    private void BuildProfilePictureInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "input-group");

        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "input-group-text");
        builder.OpenElement(4, "img");
        builder.AddAttribute(5, "class", "img img-fluid input-image-preview");
        // Called with only a name, AddAttribute renders alt with no value.
        builder.AddAttribute(6, "alt");
        builder.AddAttribute(7, "src", _command.Person.ProfilePictureUrl);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<InputUri>(8);
        builder.AddComponentParameter(9, "Id", "profilePictureUrl");
        builder.AddComponentParameter(10, "class", "form-control");
        builder.AddComponentParameter(11, "type", "url");
        builder.AddComponentParameter(12, "placeholder", "https://example.com/profile-picture.svg");
        builder.AddComponentParameter(13, "Value", _command.Person.ProfilePictureUrl);
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<Uri?>(this, value => _command.Person.ProfilePictureUrl = value));
        builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<Uri?>>)(() => _command.Person.ProfilePictureUrl));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
