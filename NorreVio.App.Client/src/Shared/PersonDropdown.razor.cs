/*
 * A two-way bindable select of people keyed by Guid. The browser reports the choice as a string,
 * which ValueTypeConversionWrapper parses back into Value. The Value setter then raises
 * ValueChanged to the parent. When no person is chosen yet, OnParametersSet picks the first one in
 * People.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Validation;
using NorreVio.App.Client.Pages;
using NorreVio.App.Client.Infrastructure.State;

namespace NorreVio.App.Client.Shared;

public class PersonDropdown : SafeComponentBase
{
    private          Guid _value;
    [Parameter]
    [Required]
    public string Id { get; set; } = "person-selector";

    [Parameter]
    [Required]
    public IReadOnlyCollection<PersonReadDto> People { get; set; } = [];

    [Parameter]
    [Required]
    public EventCallback<Guid> ValueChanged { get; set; }

    [Parameter]
    [Optional]
    public Guid Value
    {
        get => _value;
        // ValueChanged fires only on a real change, so a parent pushing back the same Guid through
        // binding does not raise it again.
        set
        {
            if (value == _value)
                return;

            _value = value;
            ValueChanged.InvokeAsync(value);
        }
    }

    /// <summary>
    /// Bridges the select's string value and the Guid. A string that fails to parse is ignored and
    /// leaves Value as it was.
    /// </summary>
    private string ValueTypeConversionWrapper
    {
        get => Value.ToString();
        set
        {
            if (Guid.TryParse(value, out var guid))
                Value = guid;
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // An empty Guid means nothing is chosen. The first person is selected and reported through
        // the setter, while an empty People list leaves Guid.Empty.
        if (Value != Guid.Empty)
            return;

        Value = People.FirstOrDefault()?.PersonId ?? Guid.Empty;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "select");
        builder.AddAttribute(1, "id", Id);
        builder.AddAttribute(2, "class", "form-select");
        builder.AddAttribute(3, "value", BindConverter.FormatValue(ValueTypeConversionWrapper));
        builder.AddAttribute(4, "onchange",
            EventCallback.Factory.CreateBinder(this, (string? value) => ValueTypeConversionWrapper = value!,
                ValueTypeConversionWrapper));
        // Marks "value" as updated by the browser itself, so the renderer keeps it in step with
        // what the user picked.
        builder.SetUpdatesAttributeName("value");
        foreach (var person in People)
        {
            builder.OpenElement(5, "option");
            builder.AddAttribute(6, "selected", person.PersonId == Value);
            builder.AddAttribute(7, "value", person.PersonId);
            // Keying options by PersonId keeps each option element tied to its person when the
            // list is reordered or filtered.
            builder.SetKey(person.PersonId);
            builder.AddContent(8, person.DisplayName());
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
