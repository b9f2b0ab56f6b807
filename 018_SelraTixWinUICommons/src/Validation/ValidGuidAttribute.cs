/*
 * Accepts any value that is not a string, including null, and any string Guid.TryParse accepts.
 * Other strings fail with the attribute's ErrorMessage.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.WinUI.Commons.Validation;

public class ValidGuidAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is not string str)
            return ValidationResult.Success;

        if (Guid.TryParse(str, out var _))
            return ValidationResult.Success;

        return new ValidationResult(ErrorMessage);
    }
}
