/*
 * Rejects strings that end in a dot, or whose attribute lookup throws an IOException other than
 * not-found. Non-string values pass.
 */
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace SelraTix.WinUI.Commons.Validation;

public class ValidPathAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is not string str)
            return ValidationResult.Success;

        if (str.EndsWith('.'))
            return new ValidationResult(ErrorMessage);

        try
        {
            File.GetAttributes(str);
            return ValidationResult.Success;
        }
        catch (IOException e) when (e is FileNotFoundException or DirectoryNotFoundException)
        {
            return ValidationResult.Success;
        }
        catch (IOException)
        {
            return new ValidationResult(ErrorMessage);
        }
    }
}
