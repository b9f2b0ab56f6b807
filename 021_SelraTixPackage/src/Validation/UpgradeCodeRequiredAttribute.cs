/*
 * Validates that an MSI upgrade code is present. A failure message suggests a freshly generated
 * GUID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;

namespace SelraTix.Package.Validation;

internal class UpgradeCodeRequiredAttribute : MsiRequiredAttribute
{
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (base.IsValid(value, validationContext) != ValidationResult.Success)
        {
            return CreateErrorResult(validationContext);
        }
        // Strips whitespace and one pair of surrounding braces, so "{}" passes the first check but
        // reaches the second as an empty string.
        var guidValue = value?.ToString()?.Trim()?.TrimStart('{')?.TrimEnd('}');
        if (base.IsValid(guidValue, validationContext) != ValidationResult.Success)
        {
            return CreateErrorResult(validationContext);
        }
        return ValidationResult.Success;
    }


    private ValidationResult CreateErrorResult(ValidationContext validationContext)
    {
        // Each failure builds a new uppercase GUID, so repeated validations suggest different
        // codes.
        return new ValidationResult("Upgrade code is required for MSI packages to function properly. Here is a unique upgrade code that can be used for your package - \""
            + "{" + Guid.NewGuid().ToString().ToUpper() + "}" + "\".", validationContext.MemberName.ToSingletonList());
    }
}
