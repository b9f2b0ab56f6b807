/*
 * Marks a property invalid when it holds an ObservableValidatorExt that reports errors; any other
 * value, including null, passes. HasErrors is read as it stands, so the child must already be
 * validated, as ObservableValidatorExt.Validate does before checking its own properties.
 */
using System.ComponentModel.DataAnnotations;
// WPF's System.Windows.Controls.ValidationResult is also imported globally (_Imports.cs).
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace SelraTix.WPF.Commons.Validation
{
    public class ValidAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            if (value is not ObservableValidatorExt vm)
            {
                return ValidationResult.Success!;
            }

            return vm.HasErrors ? new ValidationResult("Validation failed on the object.") : ValidationResult.Success!;
        }
    }
}
