/*
 * Checks that a shortcut's target string matches the TargetPath of at least one entry in the
 * package's file system entries.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SelraTix.Commons;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace SelraTix.Package.Validation;
internal class ValidShortcutTargetAttribute : ValidationAttribute
{
    protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
    {
        // Non-string values pass without any check.
        if (value.IsEmpty() || value is not string path)
        {
            return ValidationResult.Success;
        }
        // The comparison is whole-string and case-insensitive, so "Bin\App.exe" matches
        // "bin\app.exe" but not "bin/app.exe".
        if (validationContext.GetPackage().FileSystemEntries.Any(fse => fse.TargetPath.Equals(path, StringComparison.OrdinalIgnoreCase)))
        {
            return ValidationResult.Success;
        }
        return new ValidationResult($"Invalid shortcut target - \"{path}\". Such file does not exist in a package.", validationContext.MemberName.ToSingletonList());
    }
}
