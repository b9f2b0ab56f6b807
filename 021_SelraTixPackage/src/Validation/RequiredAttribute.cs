/*
 * Fails a member whose value is null, a string that is empty or whitespace, or a non-generic
 * collection with no items. The checks run in that order, each with its own default message, and a
 * custom ErrorMessage replaces all three. Other values, such as the number 0 or a false flag,
 * pass.
 */
using SelraTix.Package.Metadata;
using SelraTix.Commons;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "required", Description = "Validates that the property's value is neither null nor an empty string nor an empty array.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class RequiredAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return new ValidationResult(ErrorMessage ?? "Value is required.", 
                    memberNames: validationContext.MemberName.ToSingletonList());
            }

            // "   " fails here as empty, because IsNullOrWhiteSpace also counts text made only of
            // whitespace.
            if ((value is string stringValue) && string.IsNullOrWhiteSpace(stringValue))
            {
                return new ValidationResult(ErrorMessage ?? "Value cannot be empty.", 
                    memberNames: validationContext.MemberName.ToSingletonList());
            }

            if ((value is ICollection collection) && collection.Count == 0)
            {
                return new ValidationResult(ErrorMessage ?? "Array cannot be empty.", 
                    memberNames: validationContext.MemberName.ToSingletonList());
            }

            return ValidationResult.Success;
        }
    }
}
