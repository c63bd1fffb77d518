/*
 * Authorized page listing the logged-in person's custom templates next to the stock templates,
 * both read from TemplatesStateStore each time they are accessed rather than cached. On
 * initialization it hooks three store events, each paired with its unhook passed to
 * DoNowThen.UndoOnDispose, and every handler asks the component to re-render.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Common.Routes.Client.Pages.Templates;

namespace NorreVio.App.Client.Pages.Templates;

[Authorize]
public partial class List : SafeComponentBase
{
    [Inject]
    protected LoggedInPersonStateStore LoggedInPersonStateStore { get; set; }
    [Required]
    public PersonReadDto Person => LoggedInPersonStateStore.LoggedInPerson;

    [Inject]
    protected TemplatesStateStore TemplatesStateStore { get; set; }

    [Parameter, Required]
    public Guid PersonId { get; set; }

    /// <summary>
    /// Keyed by the logged-in person's id from the state store, not by the PersonId parameter.
    /// </summary>
    private IReadOnlyCollection<CustomTemplateDto> PersonalTemplates =>
        TemplatesStateStore.ForPerson(LoggedInPersonStateStore.LoggedInPersonId);

    private IReadOnlyCollection<StockTemplateDto> StockTemplates =>
        TemplatesStateStore.StockTemplates;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        DoNowThen.UndoOnDispose(() => TemplatesStateStore.CustomTemplateChanged += OnCustomTemplateChanged,
            () => TemplatesStateStore.CustomTemplateChanged -= OnCustomTemplateChanged);
        DoNowThen.UndoOnDispose(() => TemplatesStateStore.CustomTemplateDeparted += OnCustomTemplateDeparted,
            () => TemplatesStateStore.CustomTemplateDeparted -= OnCustomTemplateDeparted);
        DoNowThen.UndoOnDispose(() => TemplatesStateStore.StateHasChanged += OnTemplateStateStoreChanged, 
            () => TemplatesStateStore.StateHasChanged -= OnTemplateStateStoreChanged);
    }

    /// <summary>
    /// Only custom templates whose owner matches the person's personal organization id are
    /// editable, so stock templates always yield false.
    /// </summary>
    private bool CanModify(TemplateDto template)
    {
        if (template is CustomTemplateDto custom && custom.OwnerId == Person.PersonalOrganizationId) return true;
        else return false;
    }

    private void OnCustomTemplateChanged(CustomTemplateDto template)
    {
        // Events for templates owned by anyone other than the PersonId parameter cause no
        // re-render.
        if (template.OwnerId != PersonId) return;
        // InvokeAsync runs the render on the component's dispatcher, whatever thread raised the
        // store event.
        InvokeAsync(StateHasChanged);
    }

    private void OnCustomTemplateDeparted(CustomTemplateDto template)
    {
        if (template.OwnerId != PersonId) return;
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// General store changes re-render with no owner filtering.
    /// </summary>
    private void OnTemplateStateStoreChanged() => InvokeAsync(StateHasChanged);
}
