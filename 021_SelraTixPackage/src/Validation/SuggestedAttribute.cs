/*
 * Applies the required check but reports any failure as a warning with the same message and member
 * names; success, which is a null result, passes through.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Package.Validation
{
    internal class SuggestedAttribute : RequiredAttribute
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
