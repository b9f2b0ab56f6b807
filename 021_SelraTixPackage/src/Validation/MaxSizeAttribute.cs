using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation;

/// <summary>
///     Validates that the property's value does not exceed a specified maximum size.
///     This applies to both string and array properties.
///     The maximum property size depends on the property being validated.
/// </summary>
[ValidationMetadata(Name = "max size", Description = "Validates that the property's value does not exceed a specified maximum size. This applies to both string and array properties. The maximum property size depends on the property being validated.")]
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class MaxSizeAttribute(int maxSize) : ValidationAttribute
{
    /// <summary>
    ///     Gets the maximum size allowed for the property being validated.
    /// </summary>
    public int MaxSize { get; } = maxSize;

    /// <summary>
    /// Failures name only the validated member, so the error attaches to that field.
    /// </summary>
    protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
    {
        // A string also implements IEnumerable but not ICollection, so it is measured here in
        // characters and never reaches the element count below.
        if (value is string str && str.Length > MaxSize)
            return new ValidationResult(
                $"Value cannot be longer than {MaxSize} characters.",
                validationContext.MemberName.ToSingletonList());

        // Any ICollection counts, including arrays and lists; "abc" with MaxSize 2 fails above,
        // while a three-element array with MaxSize 3 passes.
        if (value is ICollection collection && collection.Count > MaxSize)
            return new ValidationResult(
                $"Array cannot be larger than {MaxSize} elements.",
                validationContext.MemberName.ToSingletonList());

        // Null and values of other types always pass; presence is left to NotEmpty or Required.
        return ValidationResult.Success;
    }
}
