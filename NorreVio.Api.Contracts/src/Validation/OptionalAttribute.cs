/*
 * Validation attribute that accepts every value, marking a property as not required.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Validation;

public sealed class OptionalAttribute : ValidationAttribute
{
    public override bool IsValid(object value)
    {
        return true;
    }
}
