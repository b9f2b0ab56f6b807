using System.ComponentModel.DataAnnotations;

namespace SelraTix.Toolbox.UI.Detection;

/// <summary>
/// A single file or folder name: no folder separators and no characters Windows forbids in names.
/// Null and empty pass (Required reports them).
/// </summary>
internal class ValidFileDetectionFileOrFolderAttribute : ValidationAttribute
{
    private static readonly char[] InvalidNameChars = ['<', '>', ':', '"', '/', '\\', '|', '?', '*'];

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is not string name || name.Length == 0)
        {
            return ValidationResult.Success;
        }

        return name.IndexOfAny(InvalidNameChars) >= 0 || name.Any(char.IsControl)
            ? new ValidationResult("File or folder must be a name without a path or invalid characters.")
            : ValidationResult.Success;
    }
}
