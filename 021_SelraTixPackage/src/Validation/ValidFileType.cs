/*
 * Checks that a path string has the file extension passed to the constructor, compared
 * case-insensitively. Null and non-string values pass.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(
        Name = "valid file type",
        Description = "Validates that the provided value is a file path with a specific file type.")]
    internal class ValidFileType : ValidationAttribute
    {
        /// <summary>
        /// fileType is compared with Path.GetExtension output, which includes the leading dot, so
        /// it must be given as ".ico" and not as "ico".
        /// </summary>
        public ValidFileType(string fileType)
        {
            FileType = fileType;
        }

        public string FileType { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var strValue = value as string;
            if (strValue == null)
            {
                return ValidationResult.Success;
            }

            try
            {
                // A path without an extension gives an empty string, so it fails unless FileType
                // is empty.
                var extension = Path.GetExtension(strValue);
                if (string.Equals(extension, FileType, StringComparison.OrdinalIgnoreCase))
                {
                    return ValidationResult.Success;
                }

                return new ValidationResult(
                    $"Invalid file type - \"{extension}\". The file must have the \"{FileType}\" file type.",
                        validationContext.MemberName.ToSingletonList());
            }
            catch
            {
                // No-op
            }

            // Reached only when the extension lookup threw, because that exception is swallowed
            // and the value passes.
            return ValidationResult.Success;
        }
    }
}
