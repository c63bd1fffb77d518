/*
 * Validates that a collection holds between a minimum and a maximum number of elements, with both
 * bounds inclusive.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace NorreVio.Api.Contracts.Validation;

[AttributeUsage(AttributeTargets.Property)]
public sealed class CollectionSizeRangeAttribute : ValidationAttribute
{
    public int MinimumNumberOfElements { get; }
    public int MaximumNumberOfElements { get; }

    public CollectionSizeRangeAttribute(int minimumNumberOfElements, int maximumNumberOfElements)
    {
        MinimumNumberOfElements = minimumNumberOfElements;
        MaximumNumberOfElements = maximumNumberOfElements;
    }

    public override bool IsValid(object value)
    {
        // Null passes, so combine this with [Required] to demand a value.
        if (value is null) return true;

        // A value that is not IEnumerable throws InvalidCastException. With bounds 1 and 3, an
        // array of 4 counts as 4 and fails.
        var numberOfElementsInCollection = ((IEnumerable)value).Cast<object>().Count();
        if (numberOfElementsInCollection < MinimumNumberOfElements) return false;
        if (numberOfElementsInCollection > MaximumNumberOfElements) return false;
        return true;
    }
}
