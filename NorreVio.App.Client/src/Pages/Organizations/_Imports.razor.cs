/*
 * Applies OrganizationLayout through its Layout attribute, and Execute has an empty body.
 */
using NorreVio.App.Client.Pages.Organizations.Shared;
using Microsoft.AspNetCore.Components;

namespace NorreVio.App.Client.Pages.Organizations;

[Layout(typeof(OrganizationLayout))]
public class _Imports
{
    protected void Execute()
    {
    }
}
