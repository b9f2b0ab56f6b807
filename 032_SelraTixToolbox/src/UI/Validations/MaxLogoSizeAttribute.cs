/*
 * Fails validation only when a LogoSource's data is longer than MaxBytes; null, other types and a
 * LogoSource without data pass. With MaxBytes 1024, 1024 bytes pass and 1025 fail, using
 * ErrorMessage when set.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Toolbox.UI.Validations;

internal class MaxLogoSizeAttribute(long maxBytes) : ValidationAttribute
{
    public long MaxBytes { get; } = maxBytes;

    protected override ValidationResult IsValid(object? value, ValidationContext context)
    {
        if (value == null)
        {
            return ValidationResult.Success!;
        }

        if (value is not LogoSource logo)
        {
            // Not our model; don't fail.
            return ValidationResult.Success!;
        }

        if ((logo.Data?.Length ?? 0) <= MaxBytes)
        {
            return ValidationResult.Success!;
        }

        return new ValidationResult(ErrorMessage ?? $"Logo must be at most {MaxBytes} bytes.");
    }
}
