/*
 * Rejects a string longer than Max characters or a non-generic collection holding more than Max
 * items, and names the validated member in the error. Any other value passes, null included. A
 * custom ErrorMessage replaces either default text.
 */
using SelraTix.Package.Metadata;
using SelraTix.Commons;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "max", Description = "Validates that the property's value does not exceed a specified maximum value.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class MaxAttribute : ValidationAttribute
    {
        public MaxAttribute(int max)
        {
            Max = max;
        }

        public int Max { get; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // With Max 3, "abcd" has length 4, which is more than 3, so it fails, while "abc"
            // passes; a string is not an ICollection, so only this branch can apply to it.
            if (value is string stringValue && stringValue.Length > Max)
            {
                return new ValidationResult(ErrorMessage ?? $"Value cannot have more than {Max} character(s).",
                    memberNames: validationContext.MemberName.ToSingletonList());
            }

            if (value is ICollection collection && collection.Count > Max)
            {
                return new ValidationResult(ErrorMessage ?? $"Array cannot have more than {Max} item(s).",
                    memberNames: validationContext.MemberName.ToSingletonList());
            }

            return ValidationResult.Success;
        }
    }
}
