using System.ComponentModel.DataAnnotations;

namespace SelraTix.Toolbox.UI.Detection;

/// <summary>
/// Checks a file rule's comparison value against its detection method: existence and date checks
/// take no typed value (dates come from Date and Time), a version comparison needs a version and a
/// size comparison a whole number of megabytes.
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
            "VersionComparison" when !Version.TryParse(text, out _) => new ValidationResult("Value must be a version (e.g. 1.2.3)."),
            "SizeInMB" when !ulong.TryParse(text, out _) => new ValidationResult("Value must be a whole number of megabytes."),
            _ => ValidationResult.Success
        };
    }
}
