/*
 * Reports registry entries that share both Key and Name. Only entries with non-empty Key and Name
 * are grouped, first by Key and then by Name, using default case-sensitive string equality. Every
 * member of a group with more than one entry gets its own error, wrapped with that entry's
 * position and collected in a composite result.
 */
using SelraTix.Commons;
using SelraTix.Package.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SelraTix.Package.Validation
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Validates if entries in <code>registries</code> array are unique by registry <code>key</code> and <code>name</code> combination.
	/// </summary>
	[ValidationMetadata(
		Name = "duplicate registry check",
		Description = "Validates if entries in <code>registries</code> array are unique by registry <code>key</code> and <code>name</code> combination.")]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ValidRegistryAttribute : ValidationAttribute
	{
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			var registries = value as IEnumerable<Registry>;

			if (registries is null)
			{
				return ValidationResult.Success;
			}

			// Example: for entries [{K,A}, {K,B}, {K,A}], a single group of two is found and
			// errors are reported at indexes 0 and 2. "K" and "k" count as different keys.
			var duplicateRegistryGroups = registries.Where(reg => reg.Key.IsNotEmpty() && reg.Name.IsNotEmpty())
				.GroupBy(reg => reg.Key)
				.SelectMany(regGroup1 => regGroup1.GroupBy(reg => reg.Name))
				.Where(regGroup2 => regGroup2.Count() > 1).ToList();

			if (duplicateRegistryGroups.IsEmpty())
			{
				return ValidationResult.Success;
			}

			// The sequence is materialised so that IndexOf can find each duplicate's position by
			// the Registry type's equality.
			var registryList = registries.ToList();

			var compositeResult = new CompositeValidationResult(validationContext.MemberName, false);

			// Each group holds at least two entries, so every entry listed in a group produces an
			// error.
			foreach (var group in duplicateRegistryGroups)
			{
				foreach (var duplicateReg in group)
				{
					var duplicateIndex = registryList.IndexOf(duplicateReg);
					var er = new EnumeratedCompositeValidationResult(validationContext.MemberName, duplicateIndex);
					var result = new ValidationResult("Duplicate registry entry. Key=" + duplicateReg.Key + ", " + "Name=" + duplicateReg.Name);
					er.AddResult(result);
					compositeResult.AddResult(er);
				}
			}

			return compositeResult.Results.IsNotEmpty() ? compositeResult : ValidationResult.Success;
		}
	}
}
