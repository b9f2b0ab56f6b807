/*
 * Fails validation when a held ObservableValidator, or any ObservableValidator in a held
 * collection, currently has errors. It reads HasErrors without re-validating anything, and null
 * passes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SelraTix.WinUI.Commons.Validation;

public class ValidAttribute : ValidationAttribute
{
    private bool reportErrors;

    public bool ReportErrors { get => reportErrors; set => reportErrors = value; }

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        // A single object with errors fails with the shared generic result, whatever ReportErrors
        // is set to.
        if (value is ObservableValidator observableValidator)
        {
            bool hasErrors = observableValidator.HasErrors;
            if (hasErrors)
                return ObjectValidationResult.Error;
        }

        if (value is IEnumerable enumerable)
        {
            // With ReportErrors set, all the children's errors are joined with CRLF into one
            // message; otherwise only the shared generic result is returned.
            if (ReportErrors)
            {
                var errors = enumerable.OfType<ObservableValidator>().Where(item => item.HasErrors).SelectMany(item => item.GetErrors()).ToList();
                if (errors.Count > 0)
                {
                    return new ValidationResult(string.Join("\r\n", errors));
                }
            }
            else if (enumerable.OfType<ObservableValidator>().Where(item => item.HasErrors).Sum(item => item.GetErrors().Count()) > 0)
            {
                return ObjectValidationResult.Error;
            }
        }

        return ValidationResult.Success;
    }
}
