/*
 * Validates that a string is already in the form ToSlug produces, and suggests that form in the
 * error message otherwise.
 */
using System;
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Extensions;

namespace NorreVio.Api.Contracts.Validation;

[AttributeUsage(AttributeTargets.Property)]
public sealed class SlugAttribute : ValidationAttribute
{
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (value is null) return ValidationResult.Success;

        if (value is not string text)
            return new ValidationResult("Slugs must be strings.");

        if (string.IsNullOrWhiteSpace(text))
            return new ValidationResult("Slugs must not be whitespace.");

        // Lower case is checked before the slug comparison, so upper-case input gets this specific
        // message.
        if (!string.Equals(text, text.ToLowerInvariant(), StringComparison.InvariantCulture))
            return new ValidationResult("Slugs must be lower-case.");

        var asSlug = text.ToSlug();
        // string.Equals is ordinal here, so the value passes only if ToSlug returns it unchanged.
        if (text.Equals(asSlug)) return ValidationResult.Success;

        return new ValidationResult($"Value '{text}' was not a valid slug. Consider something like '{asSlug}'.");
    }
}
