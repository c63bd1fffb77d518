/*
 * Renders the invite form and sends the invitation. BuildRenderTree emits a header and an EditForm
 * whose content comes from small fragment methods for the email input, the role select filled from
 * Roles, and a submit button tied to Busy. The inputs write straight into EditModel. When
 * data-annotation validation passes, OnValidSubmit turns the model into an invite command and
 * calls the API. On success it alerts and navigates to the member list in tile view; any exception
 * becomes an error alert instead.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Invitations;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.App.Client.Shared;
using NorreVio.Common.Routes.Client.Pages.Organizations.Members;

namespace NorreVio.App.Client.Pages.Organizations.Members.Invitations;

[Route( "organizations/{organizationId:guid}/members/invite" )]
[Authorize]
[Layout( typeof( OrganizationLayout ) )]
public partial class Invite : SafeComponentBase
{
    private async Task OnValidSubmit()
    {
        // Disposed when the method returns by either path, so the busy state ends after success
        // and failure alike.
        using var _ = Busy.Start( "Sending invitation..." );

        try
        {
            var command = new InviteMemberCommandV1( OrganizationId, EditModel.EmailAddress, EditModel.Role );

            // An exception here skips the success alert and the navigation, leaving the user on
            // the form with the entered values.
            await ApiClient.Do( command );

            AlertCollection.Notify( Severity.Information, "Invitation sent to " + EditModel.EmailAddress );

            NavigationManager.NavigateTo( new ListRoute( OrganizationId, ListRoute.ViewModes.Tile )
                .RelativeUri.ToString() );
        }
        catch ( Exception ex )
        {
            // Only the message is shown and the exception is not rethrown, so the submit handler
            // completes normally.
            AlertCollection.Notify( Severity.Error, ex.Message );
        }
    }

    protected override void BuildRenderTree( RenderTreeBuilder builder )
    {
        builder.OpenComponent< PageHeader >( 0 );
        builder.AddAttribute( 1, "Value", "Invite a member" );
        builder.AddAttribute( 2, "Level", 2 );
        builder.CloseComponent();

        builder.OpenComponent< EditForm >( 3 );
        builder.AddAttribute( 4, "Model", EditModel );
        // Runs OnValidSubmit only after the DataAnnotationsValidator in the form content reports
        // no errors; the EditContext argument is not used.
        builder.AddAttribute( 5, "OnValidSubmit", EventCallback.Factory.Create< EditContext >( this, OnValidSubmit ) );
        // The form content ignores the EditContext and always renders through BuildFormContent,
        // which reads EditModel directly.
        builder.AddAttribute( 6, "ChildContent", (RenderFragment< EditContext >)( _ => BuildFormContent ) );
        builder.CloseComponent();
    }

    private void BuildFormContent( RenderTreeBuilder builder )
    {
        builder.OpenComponent< DataAnnotationsValidator >( 0 );
        builder.CloseComponent();

        builder.OpenComponent< FormField >( 1 );
        builder.AddAttribute( 2, "Id", "emailAddress" );
        builder.AddAttribute( 3, "Label", "Email address" );
        builder.AddAttribute( 4, "ValidationFor", (Expression< Func< object > >)( () => EditModel.EmailAddress ) );
        builder.AddAttribute( 5, "ChildContent", (RenderFragment)BuildEmailInput );
        builder.CloseComponent();

        builder.OpenComponent< FormField >( 6 );
        builder.AddAttribute( 7, "Id", "role" );
        builder.AddAttribute( 8, "Label", "Role" );
        builder.AddAttribute( 9, "ChildContent", (RenderFragment)BuildRoleSelect );
        builder.CloseComponent();

        builder.OpenComponent< BlockButtons >( 10 );
        builder.AddAttribute( 11, "Right", (RenderFragment)BuildSubmitButton );
        builder.CloseComponent();
    }

    private void BuildEmailInput( RenderTreeBuilder builder )
    {
        builder.OpenComponent< InputText >( 0 );
        builder.AddAttribute( 1, "Id", "emailAddress" );
        builder.AddAttribute( 2, "class", "form-control" );
        builder.AddAttribute( 3, "type", "email" );
        builder.AddAttribute( 4, "placeholder", "name@example.com" );
        builder.AddAttribute( 5, "Value", EditModel.EmailAddress );
        builder.AddAttribute( 6, "ValueChanged",
            EventCallback.Factory.Create< string >( this, value => { EditModel.EmailAddress = value; } ) );
        // InputText needs ValueExpression to identify the bound field for validation; without it
        // the component throws when rendered.
        builder.AddAttribute( 7, "ValueExpression", (Expression< Func< string > >)( () => EditModel.EmailAddress ) );
        builder.CloseComponent();
    }

    private void BuildRoleSelect( RenderTreeBuilder builder )
    {
        builder.OpenComponent< InputSelect< OrganizationMembershipRole > >( 0 );
        builder.AddAttribute( 1, "id", "role" );
        builder.AddAttribute( 2, "class", "form-select" );
        builder.AddAttribute( 3, "Value", EditModel.Role );
        builder.AddAttribute( 4, "ValueChanged",
            EventCallback.Factory.Create< OrganizationMembershipRole >( this, value => { EditModel.Role = value; } ) );
        builder.AddAttribute( 5, "ValueExpression",
            (Expression< Func< OrganizationMembershipRole > >)( () => EditModel.Role ) );
        builder.AddAttribute( 6, "ChildContent", (RenderFragment)BuildRoleOptions );
        builder.CloseComponent();
    }

    private void BuildRoleOptions( RenderTreeBuilder builder )
    {
        // Sequence numbers repeat on each iteration, which Blazor accepts for loop bodies; one
        // option is emitted per entry in Roles, so Administrator is never offered.
        foreach ( var role in Roles )
        {
            builder.OpenElement( 0, "option" );
            builder.AddAttribute( 1, "Value", role );
            builder.AddContent( 2, role );
            builder.CloseElement();
        }
    }

    private void BuildSubmitButton( RenderTreeBuilder builder )
    {
        builder.OpenComponent< BusyButton >( 0 );
        // Shares the Busy instance that OnValidSubmit starts and disposes.
        builder.AddAttribute( 1, "Busy", Busy );
        builder.AddAttribute( 2, "role", "button" );
        builder.AddAttribute( 3, "type", "submit" );
        builder.AddAttribute( 4, "class", "btn btn-primary" );
        builder.AddAttribute( 5, "ChildContent", (RenderFragment)( content => content.AddContent( 0, "Send invitation" ) ) );
        builder.CloseComponent();
    }
}
