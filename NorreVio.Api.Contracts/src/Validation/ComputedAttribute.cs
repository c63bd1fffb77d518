/*
 * Validation attribute that accepts every value; here it marks a derived property.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Validation;

public sealed class ComputedAttribute : ValidationAttribute
{
    public override bool IsValid(object value)
    {
        return true;
    }
}
