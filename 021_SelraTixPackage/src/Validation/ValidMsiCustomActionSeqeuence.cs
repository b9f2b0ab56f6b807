/*
 * Checks a custom action sequence value. A string passes when it equals one of the
 * MsiCustomActionSequence values listed by EnumString or parses as a short. Values the IsEmpty
 * extension treats as empty, and all non-string values, pass untouched. Anything else fails with a
 * single error tied to the member being validated.
 */
using SelraTix.Commons;
using SelraTix.Package.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Package.Validation
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Validates that the value of the property is either equal to a <code>StartOfExecution</code> or <code>EndOfExecution</code> string,
	/// or any short integer value (-32768 to 32768).
	/// </summary>
	[ValidationMetadata(
		Name = "valid custom action sequence",
		Description = "Validates that the value of the property is either equal to a <code>StartOfExecution</code> or <code>EndOfExecution</code> string, or any short integer value (-32768 to 32768).")]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ValidMsiCustomActionSeqeuence : ValidationAttribute
	{
		/// <summary>
		/// Built once for the type, so the list of named sequence values is not rebuilt on every
		/// validation call.
		/// </summary>
		static readonly List<MsiCustomActionSequence> AllowedValues = EnumString.GetValues<MsiCustomActionSequence>();

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			if (value.IsEmpty())
			{
				return ValidationResult.Success;
			}

			var customActionSequence = value as string;
			// A non-empty value that is not a string ends up here and passes without any checks.
			if (customActionSequence is null)
				return ValidationResult.Success;

			// Allow StartOfExecution and EndOfExecution values, or any short.
			if (AllowedValues.Contains(new MsiCustomActionSequence(customActionSequence)) || short.TryParse(customActionSequence, out short sanityValue))
			{
				// Membership is decided by MsiCustomActionSequence's own equality. Example: "100"
				// passes through short.TryParse, while "40000" is too large for a short and falls
				// through to the error.
				return ValidationResult.Success;
			}

			return new ValidationResult("Invalid custom action sequence. Value must be equal to " +
				"a <code>StartOfExecution</code> or <code>EndOfExecution</code> string, or any short integer value (-32768 to 32768).", validationContext.MemberName.ToSingletonList());
		}
	}
}
