/*
 * Fails a field or property whose value is null, an enumerable with no items, or an object whose
 * text form is empty.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation;

[ValidationMetadata(Name = "not empty", Description = "Validates that the property's value is not empty. This applies to both string and array properties.")]
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class NotEmptyAttribute : ValidationAttribute
{
    public override bool IsValid(object? value)
    {
        if (value == null) return false;
        
        // Strings are enumerable, so an empty string fails here; only the first item is ever
        // requested.
        if (value is IEnumerable enumerable)
            return enumerable.GetEnumerator().MoveNext();

        return !string.IsNullOrEmpty(value?.ToString());
    }
}
