/*
 * Checks that an EnumString, or each EnumString in a collection, is one of the values
 * EnumString.GetValues returns for it. A single value gets one error on the member. Collection
 * items get errors wrapped with their index. The message lists every valid value.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(
        Name = "valid value",
        Description = "Validates that the property's value is a valid value. The specific list of valid values depends on the property being validated.")]
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, AllowMultiple = false)]
    public class ValidEnumStringRangeAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            // As opposed to most other validation attributes, this validator handles IEnumerable too, to simplify validation of enums.
            if (value is IEnumerable enumerable)
            {
                // Errors are wrapped per index. For example, an invalid third item is reported
                // under this member with index 2.
                var composite = new CompositeValidationResult(validationContext.MemberName, flatten: false);
                int i = 0;
                foreach (var val in enumerable)
                {
                    // Items that are not EnumString, including nulls, are skipped, but they still
                    // advance i so indices match list positions.
                    if (val is EnumString enumValue)
                    {
                        var validationResult = IsValid(enumValue);
                        // ValidationResult.Success is null in DataAnnotations, so only failing
                        // items are wrapped and added.
                        if (validationResult != null)
                        {
                            var eComposite = new EnumeratedCompositeValidationResult(validationContext.MemberName, i);
                            eComposite.AddResult(validationResult);
                            composite.AddResult(eComposite);
                        }
                    }

                    i++;
                }

                // An empty composite becomes Success, so a list with only valid items passes.
                return composite.Results.IsNotEmpty() ? composite : ValidationResult.Success;
            }

            // A value that is neither a collection nor an EnumString passes.
            var enumString = value as EnumString;
            if (enumString != null)
            {
                return IsValid(enumString, validationContext.MemberName.ToSingletonList());
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Membership is decided by Contains against EnumString.GetValues for this value.
        /// memberNames is null for collection items because their index wrapper supplies the path.
        /// Example message: Invalid field value - "x". Valid values are - "a", "b".
        /// </summary>
        private ValidationResult IsValid(EnumString enumString, System.Collections.Generic.IEnumerable<string> memberNames = null)
        {
            var enumValues = EnumString.GetValues(enumString);
            if (enumValues.Contains(enumString))
            {
                return ValidationResult.Success;
            }

            var enumValuesStr = enumValues.Select(val => string.Format(@"""{0}""", val));
            var validValues = string.Join(", ", enumValuesStr).TrimEnd();
            return new ValidationResult($"Invalid field value - \"{enumString}\". Valid values are - {validValues}.", memberNames);
        }
    }
}
