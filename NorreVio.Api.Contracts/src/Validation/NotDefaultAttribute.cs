/*
 * Fails any value equal to its type's default, such as Guid.Empty or zero, while null passes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Validation;

[AttributeUsage(AttributeTargets.Property)]
public sealed class NotDefaultAttribute : ValidationAttribute
{
    public override bool IsValid(object value)
    {
        if (value == null) return true;

        var type = value.GetType();
        var underlyingType = Nullable.GetUnderlyingType(type);

        // Equals compares the boxed values by value, so a Guid.Empty property matches the freshly
        // created default.
        var defaultValue = Activator.CreateInstance(underlyingType ?? type);
        return !Equals(value, defaultValue);
    }
}
