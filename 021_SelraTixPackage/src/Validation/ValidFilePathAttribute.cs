/*
 * Validates that a string or Resource path names an existing file or directory, treating an empty
 * path as valid and reporting a missing target or a malformed path as an error on the validated
 * member.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using SelraTix.Commons;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace SelraTix.Package.Validation;
internal class ValidFilePathAttribute : ValidationAttribute
{
    /// <summary>
    /// When set, a well-formed path that points to nothing still passes.
    /// </summary>
    public bool IgnoreFileNotFound { get; set; }

    protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
    {
        var path=string.Empty;
        if (value is string valueStr)
        {
            path = valueStr;
        }
        if (value is Resource valueRes)
        {
            path=valueRes.SourcePath;
        }
        if (path.IsEmpty())
        {
            return ValidationResult.Success;
        }
        try
        {
            // GetAttributes works as the existence probe and also succeeds for directories, so a
            // folder path passes.
            File.GetAttributes(path);
            return ValidationResult.Success;
        }
        catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
        {
            if (IgnoreFileNotFound)
            {
                return ValidationResult.Success;
            }
            return new ValidationResult($"File not found - \"{path}\".", validationContext.MemberName.ToSingletonList());
        }
        catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is NotSupportedException || ex is UnauthorizedAccessException)
        {
            // FileNotFoundException and DirectoryNotFoundException derive from IOException, so the
            // earlier filter has to catch them first; exception types outside both filters
            // propagate.
            return new ValidationResult($"Invalid file path syntax - \"{path}\".", validationContext.MemberName.ToSingletonList());
        }
    }
}
