/*
 * Carries the ProfileLayout layout attribute; Execute is empty.
 */
using Microsoft.AspNetCore.Components;
using NorreVio.App.Client.Pages.Profile.Shared;

namespace NorreVio.App.Client.Pages.Profile;

[Layout(typeof(ProfileLayout))]
public class _Imports
{
    protected void Execute(){}
}
