using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.FieldDefaults;

/// <summary>
/// Holds one field default: a required key, an optional value and a FieldDefaultMode. Validate adds
/// a cross-field rule that a value must be present unless the mode is Disabled.
/// </summary>
public class FieldDefaultDto : IValidatableObject
{
    protected FieldDefaultDto()
    {
    } // Deserialization

    public FieldDefaultDto(
        string key,
        string? value,
        FieldDefaultMode mode
    )
    {
        if (key == null)
            throw new ArgumentNullException(nameof(key), "[NullGuard] key is null.");

        Key = key;
        Value = value;
        Mode = mode;
    }

    [Required]
    public string Key { get; set; }

    [Optional]
    public string? Value { get; set; }

    [Required]
    public FieldDefaultMode Mode { get; set; }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        if (validationContext == null)
            throw new ArgumentNullException(nameof(validationContext), "[NullGuard] validationContext is null.");

        // Because the value check sits in a local iterator, the null guard above runs as soon as
        // Validate is called, while the value rule runs only when the results are enumerated.
        return ValidateValue();

        IEnumerable<ValidationResult> ValidateValue()
        {
            // Example: Mode Disabled with Value null yields nothing; any other mode with Value " "
            // yields one result tied to Value.
            if (Mode != FieldDefaultMode.Disabled && string.IsNullOrWhiteSpace(Value))
                yield return new ValidationResult(
                    "A value is required unless the field is disabled.",
                    [nameof(Value)]
                );
        }
    }
}
