/*
 * Lays out every signature of the given memberships in a grid, sorted by name. When there are
 * none, it adds a notice paragraph instead.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.App.Client.Pages.Organizations.Shared;
using NorreVio.App.Client.Shared;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.App.Client.Pages.Organizations.Members;

[Layout( typeof( OrganizationLayout ) )]
public class TileView : SafeComponentBase
{
    [Parameter]
    [Required]
    public IReadOnlyCollection< OrganizationMemberViewModel > Memberships { get; set; } = null!;

    /// <summary>
    /// Flattens the signatures of all memberships and sorts them by Name; it is recomputed on every
    /// access, so one render pass builds it twice.
    /// </summary>
    public IReadOnlyCollection< SignatureReadDto > Signatures => Memberships.SelectMany( m => m.Signatures )
        .OrderBy( s => s.Name ).ToArray();

    protected override void BuildRenderTree( RenderTreeBuilder builder )
    {
        builder.OpenElement( 0, "div" );
        builder.AddAttribute( 1, "class", "row" );

        foreach ( var signature in Signatures )
        {
            builder.OpenElement( 2, "div" );
            // A col-md-4 column gives three signatures per row at medium widths and above.
            builder.AddAttribute( 3, "class", "col-md-4" );
            builder.OpenComponent< SignatureView >( 4 );
            builder.AddAttribute( 5, "Signature", signature );
            builder.CloseComponent();
            builder.CloseElement();
        }

        if ( Signatures.None() )
        {
            builder.AddMarkupContent( 6, "<p>No members of this organisation have created a signature.</p>" );
        }

        builder.CloseElement();
    }
}
