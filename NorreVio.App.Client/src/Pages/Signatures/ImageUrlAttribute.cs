using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Signatures
{
    public sealed class ImageUrlAttribute : ValidationAttribute
    {
        private static readonly string[] _permissiblePrefixes = { "http://", "https://", "data:" };

        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            // Null and non-string values pass, so a required value needs its own Required
            // attribute.
            if (value is not string image)
                return ValidationResult.Success!;

            var hasValidPrefix = _permissiblePrefixes.Any(p => image.StartsWith(p, StringComparison.InvariantCultureIgnoreCase));
            if (hasValidPrefix)
                return ValidationResult.Success!;

            return new ValidationResult("Image URI must start with one of " + string.Join(", ", _permissiblePrefixes));
        }
    }
}
