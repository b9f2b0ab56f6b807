/*
 * Class-level check that a package defines some content. It passes when the Package itself, its
 * Msi section or its Msix section has any of five content collections non-empty. Values that are
 * not a Package pass.
 */
using SelraTix.Commons;
using SelraTix.Package.Metadata;
using System;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Package.Validation
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	[ValidationMetadata(Name = "valid package")]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class ValidPackageAttribute : ValidationAttribute
	{
		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			var package = value as Package;
			if (package is null)
			{
				return ValidationResult.Success;
			}

			// The universal package is checked first, and the Msi and Msix sections only when they
			// are non-null. Example: empty top-level collections but a non-empty Msi.Shortcuts
			// list still pass.
			if (HastAtLeastOneMandatorySection(package)
				|| (package.Msi != null && HastAtLeastOneMandatorySection(package.Msi))
				|| (package.Msix != null && HastAtLeastOneMandatorySection(package.Msix)))
			{
				return ValidationResult.Success;
			}

			return new ValidationResult("At least one package-defining property is required - \"$.fileSystemEntries\", \"$.registries\", \"$.shortcuts\", \"$.environmentVariables\" or \"$.fileAssociations\".",
				validationContext.MemberName.ToSingletonList());
		}

		private bool HastAtLeastOneMandatorySection(BasePackage package)
		{
			// Returns true as soon as any one of the five collections is non-empty, as judged by
			// the IsNotEmpty extension.
			return package.FileSystemEntries.IsNotEmpty()
				|| package.Registries.IsNotEmpty()
				|| package.Shortcuts.IsNotEmpty()
				|| package.EnvironmentVariables.IsNotEmpty()
				|| package.FileAssociations.IsNotEmpty();
		}
	}
}
