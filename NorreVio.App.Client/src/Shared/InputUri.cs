/*
 * Binds a Uri-typed value to a text input. Every keystroke sets CurrentValueAsString, which
 * InputBase runs through TryParseValueFromString. Blank text counts as valid and gives a null Uri.
 * Text that the Uri constructor rejects becomes a validation error carrying the exception's
 * message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorreVio.App.Client.Shared;

/// <summary>
/// An <see cref="InputText"/> variant that binds a <see cref="Uri"/> rather than a string,
/// parsing the entered text on each edit.
/// </summary>
public class InputUri : InputBase<Uri>
{
    protected override bool TryParseValueFromString(
        string? value,
        out Uri? result,
        out string? validationErrorMessage)
    {
        result = null;
        validationErrorMessage = string.Empty;

        if (string.IsNullOrWhiteSpace(value))
        {
            return true;
        }

        try
        {
            // This constructor needs an absolute URI; for example "example.com", which has no
            // scheme, throws and becomes a validation error.
            result = new Uri(value);
            return true;
        }
        catch (Exception ex)
        {
            validationErrorMessage = ex.Message;
            return false;
        }
    }

    protected override string FormatValueAsString(Uri? value) => value?.ToString() ?? string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "value", CurrentValue != null
            ? BindConverter.FormatValue(CurrentValue)
            : string.Empty);
        builder.AddAttribute(4, "oninput", EventCallback.Factory.CreateBinder<string?>(
            this, v => CurrentValueAsString = v, CurrentValueAsString ?? string.Empty));
        builder.CloseElement();
    }
}
