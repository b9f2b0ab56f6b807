using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.Package.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ValidFileVersionAttribute : ValidationAttribute
    {
        // Not every file has a verifiable version. Additionally, version is quality-of-metadata - its absence is not a reliable indicator of a problem.
        // In other words, version validation should only apply to a subset of files that actually have this attribute during development.
        private static readonly IReadOnlyCollection<string> FilesWithExtensionsToValidate = new HashSet<string>()
        {
            ".exe",
            ".dll"
        }
            .AsReadOnly();

        /// <summary>
        /// Reports only a warning when a packaged .exe or .dll lacks a file version.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var file = value as string;
            if (file.IsEmpty())
            {
                return ValidationResult.Success;
            }

            if (Directory.Exists(file))
            {
                // Entries that point to existing directories are deemed to be valid, because those directories are supposed to be copied to the output package along with their contents.
                // This means that actual entries will be validated. Or the directory is empty and that means it's likely that the intent is to create the directory!
                return ValidationResult.Success;
            }

            if (!File.Exists(file))
            {
                return ValidationResult.Success;
            }

            var fileExt = Path.GetExtension(file);
            // Extension matching is case-sensitive, so ".EXE" files are not checked.
            if (!FilesWithExtensionsToValidate.Contains(fileExt))
            {
                return ValidationResult.Success;
            }

            var fileVersionInfo = FileVersionInfo.GetVersionInfo(file);
            if (fileVersionInfo.FileVersion.IsNotEmpty())
            {
                return ValidationResult.Success;
            }

            // ErrorMessage must contain a {0} placeholder for the full path.
            return new WarningResult(string.Format(ErrorMessage, Path.GetFullPath(file)), validationContext.MemberName);
        }
    }
}
