/*
 * Validation attribute that accepts any value that X500DistinguishedName can parse.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography.X509Certificates;
using SelraTix.Package.Metadata;

namespace SelraTix.Package
{
    [ValidationMetadata(Name = "valid distinguished names",
        Description = "Validates that value is provided in a valid Distinguished Names format (RFC-1779).")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ValidDistinguishedNameAttribute : ValidationAttribute
    {
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // Non-strings, null included, pass, so this attribute never enforces presence;
            // Required does that separately.
            if (value is not string name)
            {
                return ValidationResult.Success;
            }

            try
            {
                // The parsed object is discarded; only whether construction succeeds matters. Any
                // exception, not only a parse error, becomes the failure result, and that result
                // carries no member name.
                _ = new X500DistinguishedName(name);
                return ValidationResult.Success;
            }
            catch
            {
                return new ValidationResult("Value must be in Distinguished Names format (RFC-1779).");
            }
        }
    }
}
