/*
 * Validation attribute that fails only for an enumerable value with no items, while null and
 * non-enumerable values pass.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Toolbox.UI.Detection;

internal class
	NotEmptyCollectionAttribute : ValidationAttribute
{
	protected override ValidationResult IsValid(object? value,
		ValidationContext validationContext) => value is not IEnumerable collection ?
		ValidationResult.Success :
		collection.Cast<object>().Any()
			? ValidationResult.Success
			: new ValidationResult(ErrorMessage);
}
