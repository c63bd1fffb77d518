/*
 * Shows one of the logged-in person's email addresses, chosen by the route's EmailAddressId, and
 * lets the person switch it between an individual mailbox and a shared one. Everything shown is
 * read live from LoggedInPersonStateStore: Model picks the matching entry from
 * Person.EmailAddresses on each access, and a LoggedInPersonChanged handler re-renders the page.
 * ConvertToIndividual and ConvertToShared each send one command through the API client under the
 * shared ConvertMailboxBusy scope and turn failures into error alerts. BuildRenderTree renders the
 * two explanations side by side; each column shows either a statement of the current mailbox kind
 * or the button that converts to that kind.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.EmailAddresses;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Pages.Profile.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Profile;

[Authorize]
[Route("profile/email-addresses/{emailAddressId:guid}")]
[Layout(typeof(ProfileLayout))]
public class EmailAddress : SafeComponentBase
{
    /// <summary>
    /// Bound from the {emailAddressId:guid} route segment, so only text that parses as a guid
    /// reaches this page.
    /// </summary>
    [Parameter, Required, NotDefault]
    public Guid EmailAddressId { get; set; }
    [Inject] protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; } = default!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = default!;
    [Inject] protected IApiClient ApiClient { get; set; } = default!;
    [Required] public PersonReadDto Person { get => LoggedInPersonStateStore.LoggedInPerson!; }
    /// <summary>
    /// Single throws InvalidOperationException when no address, or more than one, has this id, so
    /// the id must belong to the current person. It is evaluated anew on every access, several
    /// times in each render.
    /// </summary>
    [Required] public EmailAddressDto Model { get => Person.EmailAddresses.Where(ea => ea.Id == EmailAddressId).Single(); }
    /// <summary>
    /// Sorted by Address and copied into a new array on each get; given b@x and a@x it returns a@x
    /// first.
    /// </summary>
    [Required] public IReadOnlyCollection<EmailAddressDto> EmailAddressList
    {
        get => Person.EmailAddresses.OrderBy(ea => ea.Address).ToArray();
    }

    /// <summary>
    /// One Busy serves both convert buttons, so a running conversion shows on whichever one is
    /// rendered; deletion has a Busy of its own.
    /// </summary>
    private Busy ConvertMailboxBusy { get; } = new();
    private Busy DeletionBusy { get; } = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The subscription and its removal are passed together, as on the details page.
        DoNowThen.UndoOnDispose(
            () => { LoggedInPersonStateStore.LoggedInPersonChanged += OnLoggedInPersonChanged; },
            () => { LoggedInPersonStateStore.LoggedInPersonChanged -= OnLoggedInPersonChanged; }
        );
    }

    /// <summary>
    /// Re-renders so that Model and its mailbox kind are read again from the updated person.
    /// </summary>
    private void OnLoggedInPersonChanged(PersonReadDto person) => StateHasChanged();

    /// <summary>
    /// The page keeps no mailbox flag of its own: after the command returns, the new kind appears
    /// only once the store's person changes and raises the event.
    /// </summary>
    private async Task ConvertToIndividual()
    {
        using var busy = ConvertMailboxBusy.Start("Converting to individual mailbox...");

        try
        {
            await ApiClient.Do(
                new ConvertEmailAddressToIndividualMailboxCommandV1(EmailAddressId),
                CancellationToken.None
            );
        }
        catch (Exception exc)
        {
            AlertCollection.Notify(Severity.Error, exc.Message);
        }
    }

    /// <summary>
    /// Mirrors ConvertToIndividual with the shared-mailbox command and the same busy scope and
    /// error alert.
    /// </summary>
    private async Task ConvertToShared()
    {
        using var busy = ConvertMailboxBusy.Start("Converting to shared mailbox...");

        try
        {
            await ApiClient.Do(
                new ConvertEmailAddressToSharedMailboxCommandV1(EmailAddressId),
                CancellationToken.None
            );
        }
        catch (Exception exc)
        {
            AlertCollection.Notify(Severity.Error, exc.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Value", Model.Address);
        builder.AddComponentParameter(2, "Divider", true);
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "row");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "col-sm-6 mb-3");
        builder.AddMarkupContent(7, "<h2>Individual email address</h2>");
        builder.AddMarkupContent(8, "<p>Individual email addresses are related to one single human. An individual email address means that:</p>");
        builder.AddMarkupContent(9, "<ul><li>only one person (i.e. you :) ) may prove ownership and create signatures using it;</li><li>you can sign in using that email address.</li></ul>");
        // The left column describes the individual kind. For an individual address it states the
        // current kind; for a shared address it shows Convert to individual mailbox instead.
        if (!Model.IsSharedMailbox)
        {
            builder.OpenElement(10, "p");
            builder.AddContent(11, "The ");
            builder.OpenElement(12, "strong");
            builder.AddContent(13, Model.Address);
            builder.CloseElement();
            builder.AddContent(14, " email address currently points to an individual mailbox.");
            builder.CloseElement();
        }
        else
        {
            // The sequence numbers 10–14 and 15–21 differ between the two branches, so the diff
            // treats a switch of mailbox kind as new content and does not patch one branch into
            // the other.
            builder.OpenComponent<BusyButton>(15);
            builder.AddComponentParameter(16, "Busy", ConvertMailboxBusy);
            builder.AddComponentParameter(17, "role", "button");
            builder.AddComponentParameter(18, "class", "btn btn-primary");
            builder.AddComponentParameter(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConvertToIndividual));
            builder.AddComponentParameter(20, "disabled", !Model.IsSharedMailbox);
            builder.AddComponentParameter(21, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Convert to individual mailbox")));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "col-sm-6 mb-3");
        builder.AddMarkupContent(24, "<h2>Shared email address</h2>");
        builder.AddMarkupContent(25, "<p>Shared email addresses allow multiple different people to create and use signatures for that same address, e.g. for multiple support or reception staff to all use reception@example.com.</p>");
        builder.AddMarkupContent(26, "<p>A shared email addresses means that:</p>");
        builder.AddMarkupContent(27, "<ul><li>multiple different people can prove ownership and create signatures using it;</li><li>nobody can use that email address to sign in because it does not identify an individual human.</li></ul>");
        // Mirror of the left column: a shared address gets the statement here, and an individual
        // address gets Convert to shared mailbox.
        if (Model.IsSharedMailbox)
        {
            builder.OpenElement(28, "p");
            builder.AddContent(29, "The ");
            builder.OpenElement(30, "strong");
            builder.AddContent(31, Model.Address);
            builder.CloseElement();
            builder.AddContent(32, " email address currently points to a shared mailbox.");
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<BusyButton>(33);
            builder.AddComponentParameter(34, "Busy", ConvertMailboxBusy);
            builder.AddComponentParameter(35, "role", "button");
            builder.AddComponentParameter(36, "class", "btn btn-primary");
            builder.AddComponentParameter(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConvertToShared));
            builder.AddComponentParameter(38, "disabled", Model.IsSharedMailbox);
            builder.AddComponentParameter(39, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Convert to shared mailbox")));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(40, "<hr>");

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "row");
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "col");
        builder.AddMarkupContent(45, "<h2>Delete this email address</h2>");
        // The delete button uses DeletionBusy, so its busy state is kept separate from the
        // conversions.
        builder.OpenComponent<BusyButton>(46);
        builder.AddComponentParameter(47, "Busy", DeletionBusy);
        builder.AddComponentParameter(48, "role", "button");
        builder.AddComponentParameter(49, "class", "btn btn-danger");
        builder.AddComponentParameter(50, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Delete")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
