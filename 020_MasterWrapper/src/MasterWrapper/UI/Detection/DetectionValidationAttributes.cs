using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MasterWrapper.UI.Detection;

/// <summary>
/// The folder of a file detection rule: a path without wildcard or other invalid characters.
/// </summary>
internal class ValidFileDetectionPathAttribute : ValidationAttribute
{
    private static readonly char[] InvalidChars = [.. Path.GetInvalidPathChars(), '*', '?', '"', '<', '>', '|'];

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is string path && path.IndexOfAny(InvalidChars) >= 0)
        {
            return new ValidationResult(ErrorMessage ?? "File path contains invalid characters.");
        }

        return ValidationResult.Success;
    }
}

/// <summary>
/// The file or folder name of a file detection rule: a name only, without a path.
/// </summary>
internal class ValidFileDetectionFileOrFolderAttribute : ValidationAttribute
{
    private static readonly char[] InvalidChars = [.. Path.GetInvalidFileNameChars(), '\\', '/', ':', '*', '?', '"', '<', '>', '|'];

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is string name && name.IndexOfAny(InvalidChars) >= 0)
        {
            return new ValidationResult(ErrorMessage ?? "File or folder name must be a name without a path or invalid characters.");
        }

        return ValidationResult.Success;
    }
}

/// <summary>
/// The value of a file detection rule must suit its method: a version for a version comparison, a
/// number for a size; dates come from the date and time pickers and the existence check has none.
/// </summary>
internal class ValidFileDetectionMethodAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (validationContext.ObjectInstance is not FileDetectionRule rule)
        {
            return ValidationResult.Success;
        }

        var text = value as string;
        return rule.SelectedDetectionMethod switch
        {
            "VersionComparison" when string.IsNullOrWhiteSpace(text) => new ValidationResult("Value is required."),
            "VersionComparison" when !Version.TryParse(text, out _) => new ValidationResult(ErrorMessage ?? "Value must be a valid version."),
            "SizeInMB" when string.IsNullOrWhiteSpace(text) => new ValidationResult("Value is required."),
            "SizeInMB" when !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _) => new ValidationResult(ErrorMessage ?? "Value must be a number."),
            _ => ValidationResult.Success,
        };
    }
}

/// <summary>
/// A registry key path names its hive without the PowerShell drive colon: "HKLM\Software", not
/// "HKLM:\Software".
/// </summary>
internal class ValidRegistryKeyPathSyntaxAttribute : ValidationAttribute
{
    private static readonly Regex HiveWithColon = new(@"^(HKLM|HKCU|HKCR|HKU|HKCC|HKEY_[A-Z_]+):", RegexOptions.IgnoreCase);

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is string keyPath && HiveWithColon.IsMatch(keyPath))
        {
            return new ValidationResult(ErrorMessage ?? "Remove colon after hive name.");
        }

        return ValidationResult.Success;
    }
}

/// <summary>
/// The value of a registry detection rule must suit its method: any text for a string comparison, a
/// version or an integer for the other comparisons, nothing for the existence checks.
/// </summary>
internal class ValidRegistryDetectionMethodAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (validationContext.ObjectInstance is not RegistryDetectionRule rule)
        {
            return ValidationResult.Success;
        }

        var text = value as string;
        return rule.SelectedDetectionMethod switch
        {
            "StringComparison" or "VersionComparison" or "IntegerComparison" when string.IsNullOrEmpty(text) => new ValidationResult("Value is required."),
            "VersionComparison" when !Version.TryParse(text, out _) => new ValidationResult(ErrorMessage ?? "Value must be a valid version."),
            "IntegerComparison" when !long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _) => new ValidationResult(ErrorMessage ?? "Value must be an integer."),
            _ => ValidationResult.Success,
        };
    }
}
