/*
 * Adds a rootedness requirement on top of ValidPathAttribute's path checks. A non-empty string is
 * first checked by the base attribute, and any failure from there is returned unchanged. Only a
 * path that passes the base check and is rooted is accepted.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(
        Name = "valid absolute path",
        Description = "Validates that the property's value is a valid absolute file system path and does not contain any illegal characters. This validator does not check the entry's existence on disk.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal class ValidAbsolutePathAttribute : ValidPathAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var valueStr = value as string;
            // Null, non-string and empty values pass without running the base check.
            if (valueStr == null || valueStr.IsEmpty())
            {
                return ValidationResult.Success;
            }

            var validPathResult = base.IsValid(value, validationContext);
            // ValidationResult.Success is null in DataAnnotations, so this is a null check. Any
            // result the base returns is a failure and is passed straight back.
            if (validPathResult != ValidationResult.Success)
            {
                return validPathResult;
            }

            // A rooted path, for example "C:\" or "\\server\share", on every platform: the paths are
            // Windows paths. A relative path such as "bin\app.exe" has no root.
            if (valueStr.IsPathRooted())
            {
                return ValidationResult.Success;
            }

            // The error lists only the validated member, with the offending path quoted in the
            // message.
            return new ValidationResult(
                $"Invalid path. Path is not an absolute path - \"{valueStr}\".",
                validationContext.MemberName.ToSingletonList());
        }
    }
}
