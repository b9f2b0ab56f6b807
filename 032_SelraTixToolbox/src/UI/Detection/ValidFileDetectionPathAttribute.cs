using System.ComponentModel.DataAnnotations;

namespace SelraTix.Toolbox.UI.Detection;

/// <summary>
/// The folder that holds the detected file or folder: a path without invalid characters and
/// without a file or folder name pattern. Null and empty pass (Required reports them).
/// </summary>
internal class ValidFileDetectionPathAttribute : ValidationAttribute
{
    private static readonly char[] InvalidPathChars = ['<', '>', '"', '|', '?', '*'];

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is not string path || path.Length == 0)
        {
            return ValidationResult.Success;
        }

        return path.IndexOfAny(InvalidPathChars) >= 0 || path.Any(char.IsControl)
            ? new ValidationResult("Path contains invalid characters.")
            : ValidationResult.Success;
    }
}
