using System.ComponentModel.DataAnnotations;

namespace SelraTix.Toolbox.UI.Detection;

/// <summary>
/// Checks a registry rule's comparison value against its detection method: the existence checks
/// take no value, a string comparison needs one, a version or integer comparison needs a value of
/// that kind.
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
            "StringComparison" when string.IsNullOrWhiteSpace(text) => new ValidationResult("Value is required."),
            "VersionComparison" when !Version.TryParse(text, out _) => new ValidationResult("Value must be a version (e.g. 1.2.3)."),
            "IntegerComparison" when !long.TryParse(text, out _) => new ValidationResult("Value must be an integer."),
            _ => ValidationResult.Success
        };
    }
}
