using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;

namespace SelraTix.Package.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal class UnknownFieldsValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// Collects every key that did not map to a known property and reports each one under its
        /// own member name.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var unknownFields = value as Dictionary<string, object>;
            if (unknownFields == null || unknownFields.Count == 0)
            {
                return ValidationResult.Success;
            }

            // Flattened, so every unknown key is reported at its own path, not under this member.
            var composite = new CompositeValidationResult(validationContext.MemberName, flatten: true);
            foreach (var key in unknownFields.Keys)
            {
                if ("$schema".Equals(key, StringComparison.OrdinalIgnoreCase) && validationContext.ObjectInstance is Package)
                {
                    // The $schema element of the package is not flagged as an unknown field
                    continue;
                }

                // A custom ErrorMessage on the attribute replaces the default text for every key.
                composite.AddResult(new ValidationResult(
                    ErrorMessage.IsNotEmpty() ? ErrorMessage : "Unrecognized property.", new[] { key }));
            }

            return composite;
        }
    }
}
