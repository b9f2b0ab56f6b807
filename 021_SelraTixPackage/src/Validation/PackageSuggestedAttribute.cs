/*
 * Runs the package-level required check and turns any failure into a warning with the same message
 * and member names. ValidationResult.Success is null, so a null result means success.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Package.Validation
{
    internal class PackageSuggestedAttribute : PackageRequiredAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var result = base.IsValid(value, validationContext);
            if (result != null)
            {
                return new WarningResult(result.ErrorMessage, result.MemberNames);
            }
            return ValidationResult.Success;
        }
    }
}
