using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.WinTrust;

namespace SelraTix.Package.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ValidFileDigitalSignatureAttribute : ValidationAttribute
    {
        /// <summary>
        /// Only script and executable formats that can carry an Authenticode signature are checked.
        /// Matching is case-sensitive, so ".DLL" is skipped.
        /// </summary>
        private static readonly IReadOnlyCollection<string> FilesWithExtensionsToValidate = new HashSet<string>()
        {
            ".cab",
            ".cat",
            ".com",
            ".dll",
            ".exe",
            ".js",
            ".jse",
            ".msi",
            ".msp",
            ".ocx",
            ".ps1",
            ".ps1xml",
            ".psm1",
            ".sys",
            ".vbs",
            ".vbe",
            ".wsf"
        }
            .AsReadOnly();

        /// <summary>
        /// A missing file is not this validator's concern. The check is also skipped when the
        /// package will be signed, since the packaged files get signed then.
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

            // Signing is checked before the extension filter, so no WinTrust call happens when a
            // signature section exists.
            if (CheckIfDigitalSignatureSectionIsProvided(validationContext))
            {
                return ValidationResult.Success;
            }

            var fileExt = Path.GetExtension(file);
            if (!FilesWithExtensionsToValidate.Contains(fileExt))
            {
                return ValidationResult.Success;
            }

            // A missing or invalid digital signature is intentionally reported as a warning only
            // (and does not fail packaging).
            try
            {
                if (VerifyDigitalSignature(file))
                {
                    return ValidationResult.Success;
                }
                else
                {
                    // ErrorMessage must contain a {0} placeholder; it receives the full path.
                    return new WarningResult(string.Format(ErrorMessage, Path.GetFullPath(file)), validationContext.MemberName);
                }
            }
            catch (Exception ex)
            {
                // Unexpected failures, such as a bad format string, become errors rather than
                // warnings.
                return new ValidationResult(ex.Message, validationContext.MemberName.ToSingletonList());
            }
        }

        /// <summary>
        /// Any verification failure is treated as unsigned and becomes a warning.
        /// </summary>
        private static bool VerifyDigitalSignature(string file)
        {
            try
            {
                return WinTrustVerifier.IsTrusted(file);
            }
            catch
            {
                return false;
            }
        }

        // DES = Digital Signature Element
        private bool CheckIfDigitalSignatureSectionIsProvided(ValidationContext validationContext)
        {
            // Assumes a parent BasePackage exists; a null result would throw.
            var parentPackage = validationContext.GetParentInstance<BasePackage>();
            var desProvided = parentPackage.DigitalSignature != null;
            if (desProvided)
            {
                return desProvided;
            }

            if (parentPackage is Package fullFidelityPackageInstance)
            {
                // For the top-level package, both MSI and MSIX sections must carry signatures; one
                // alone is not enough.
                desProvided = fullFidelityPackageInstance.Msi?.DigitalSignature != null && fullFidelityPackageInstance.Msix?.DigitalSignature != null;
            }
            else
            {
                // For a section, a signature on the enclosing package also counts.
                desProvided = validationContext.GetParentInstance<Package>().DigitalSignature != null;
            }

            return desProvided;
        }
    }
}
