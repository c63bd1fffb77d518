using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

namespace NorreVio.App.Client.Shared;

/// <summary>
/// Number input that keeps the raw typed text apart from the parsed int, so partial input is not
/// replaced while the user types.
/// </summary>
public class InputInt : InputNumber<int>
{
    private string? _stringValue;
    private int _value;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "number");
        builder.AddAttribute(3, "value", _stringValue);
        builder.AddAttribute(4, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
        builder.AddAttribute(5, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // When the value has changed elsewhere, not from what we typed,
        // we need to refresh how we display it.
        if (!Equals(CurrentValue, _value))
        {
            _value = CurrentValue;
            _stringValue = CurrentValueAsString;
        }
    }

    // We set _stringValue because that allows us to
    // have a trailing period while typing for instance.
    // If we didn't do that, typing "432.1." would truncate to "432.1" immediately,
    // not allowing you to fully type a value with trailing decimal, if one
    // exists.
    private void OnInput(ChangeEventArgs e)
    {
        CurrentValueAsString = _stringValue = (string?)e.Value;
        // _value is recorded as the parsed result so the next OnParametersSet sees no external
        // change and keeps the raw text.
        _value = CurrentValue;
    }

    private void OnBlur(FocusEventArgs e)
    {
        // On losing focus, the text is normalized to the formatted current value and any leftover
        // partial input is discarded.
        _stringValue = CurrentValueAsString;
    }
}
