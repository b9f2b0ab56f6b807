/*
 * Checks regex patterns given either as a single string or as a non-string collection. Each
 * pattern is tested by running Regex.IsMatch against an empty input, and any exception becomes an
 * error. For a collection, each failing pattern is wrapped with its position and gathered into one
 * composite result; items that are not strings are skipped.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
	/// <summary>
	/// Validates that the property's value is a valid regex expression.
	/// </summary>
	[ValidationMetadata(
		Name = "valid regex",
		Description = "Validates that the property's value is a valid regex expression."
	)]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ValidRegexAttribute : ValidationAttribute
	{
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// Strings are excluded here because a string is itself IEnumerable. Without this, a
			// string would be walked as a sequence of chars and never validated as a pattern.
			if (value is not null and not string and IEnumerable regexCollection)
			{
				var compositeResult = new CompositeValidationResult(validationContext.MemberName, false);

				// The index counts every element, not just strings, so the reported position
				// matches the element's place. Example: for ["a", 5, "("], the "(" entry is
				// reported at index 2.
				var regexIndex = 0;

				foreach (var v in regexCollection)
				{
					if (v is string regexString)
					{
						var result = IsValid(regexString);

						// ValidationResult.Success is null, so a non-null result here means the
						// pattern failed.
						if (result is not null)
						{
							var er = new EnumeratedCompositeValidationResult(validationContext.MemberName, regexIndex);
							er.AddResult(result);
							compositeResult.AddResult(er);
						}
					}

					regexIndex++;
				}

				// An empty collection, or one with no failing patterns, yields Success.
				return compositeResult.Results.IsNotEmpty() ? compositeResult : ValidationResult.Success;
			}
			else if (value is string regex)
			{
				return IsValid(regex, validationContext.MemberName.ToSingletonList());
			}

			return ValidationResult.Success;
		}

		private ValidationResult IsValid(
			string regex,
			System.Collections.Generic.IEnumerable<string> memberNames = null)
		{
			try
			{
				// Calling IsMatch forces the pattern to be parsed, and an invalid pattern throws.
				// The match result is ignored.
				Regex.IsMatch(string.Empty, regex);
				return ValidationResult.Success;
			}
			catch
			{
				return new ValidationResult($"Invalid regex expression - \"{regex}\".", memberNames);
			}
		}
	}
}
