/*
 * Accepts a Resource icon only when the extension of its path is .ico, .png or .exe in any letter
 * case, so only the file name is judged, never the file's content.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace SelraTix.Package.Validation;
internal class ValidIconAttribute : ValidationAttribute
{
    protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
    {
        string? path;
        if (value is Resource resource){
            path=resource.SourcePath;
        } else{
            path=null;
        }
        if (path.IsEmpty())
        {
            return ValidationResult.Success;
        }
        string ext=path.GetPathExtensionOrDefault(string.Empty, true);
        // For example, "logo.PNG" passes, while "logo.bmp" returns the error below.
        if (ext.Equals(".ico", StringComparison.OrdinalIgnoreCase) || ext.Equals(".png", StringComparison.OrdinalIgnoreCase) || ext.Equals(".exe", StringComparison.OrdinalIgnoreCase))
        {
            return ValidationResult.Success;
        }
        return new ValidationResult("Invalid icon file type. Allowed file types for icons are \".ico\", \".png\" or \".exe\".", validationContext.MemberName.ToSingletonList());
    }
}
