/*
 * Passes null and any value whose ToString text System.Version can parse, such as 1.2.3. Any
 * parsing exception, for example from "1" or "abc", yields ErrorMessage.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.WinUI.Commons.Validation;

public class ValidVersionAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value == null) return ValidationResult.Success;
        try
        {
            _ = new Version(value.ToString()!);
            return ValidationResult.Success;
        }
        catch
        {
            return new ValidationResult(ErrorMessage);
        }
    }
}
