/*
 * Provides one shared validation result with a fixed message that marks an object invalid without
 * listing its errors.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraTix.WinUI.Commons.Validation;

public class ObjectValidationResult : ValidationResult
{
    private ObjectValidationResult(string message) : base(message)
    {
    }

    public static readonly ObjectValidationResult Error = new("OBJECT_NOT_VALID");
}
