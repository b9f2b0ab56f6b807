/*
 * Rejects a string shorter than Min characters or a non-generic collection holding fewer than Min
 * items, and names the validated member in the error. Null and values of other types pass, so a
 * null value needs a separate required rule to fail.
 */
using SelraTix.Package.Metadata;
using SelraTix.Commons;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "min", Description = "Validates that the property's value is not fewer than specified minimum value.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class MinAttribute : ValidationAttribute
    {
        public MinAttribute(int min)
        {
            Min = min;
        }

        public int Min { get; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // With Min 2, "a" has length 1, which is less than 2, so it fails; with Min 1 an empty
            // string fails too, but null skips both checks.
            if (value is string stringValue && stringValue.Length < Min)
            {
                return new ValidationResult(ErrorMessage ?? $"Value must have at least {Min} character(s).",
                    memberNames: validationContext.MemberName.ToSingletonList());
            }

            if (value is ICollection collection && collection.Count < Min)
            {
                return new ValidationResult(ErrorMessage ?? $"Array must have at least {Min} item(s).",
                    memberNames: validationContext.MemberName.ToSingletonList());
            }

            return ValidationResult.Success;
        }
    }
}
