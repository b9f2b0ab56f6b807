using SelraTix.Commons;
using SelraTix.Package.Metadata;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SelraTix.Package.Validation
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Validates that the property's value is a valid target path pointing to a file included in the package
	/// under the <code>fileSystemEntries</code> array.
	/// </summary>
	[ValidationMetadata(
		Name = "valid path in package",
		Description = "Validates that the property's value is a valid target path pointing to a file included in the package "
			+ "under the <code>fileSystemEntries</code> array.")]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ValidPathInPackageAttribute : ValidPathAttribute
	{
		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// Non-string or empty values pass. Only target paths given as strings are looked up.
			if (!(value is string path) || path.IsEmpty())
			{
				return ValidationResult.Success;
			}

			// Path syntax must pass first, or the syntax error is returned unchanged.
			var baseResult = base.IsValid(value, validationContext);
			if (baseResult != ValidationResult.Success)
			{
				return baseResult;
			}

			// The owner is either the top-level Package or one of its specific sections.
			var fieldOwnerPackage = validationContext.GetParentInstance<BasePackage>();

			if (fieldOwnerPackage is Package basePackage)
			{
				// When field parent is UniversalPackage, check if path is part of UniversalPackage file system entries
				if (HasFileInPackage(fieldOwnerPackage, path))
				{
					return ValidationResult.Success;
				}
				// When it is not, it may be part of one of the other packages

				// Check any properties which are of type BasePackage
				if (basePackage.GetType().GetProperties()
					.Where(p => typeof(BasePackage).IsAssignableFrom(p.PropertyType))
					.Select(p => (BasePackage) p.GetValue(fieldOwnerPackage))
					.Any(specificPackage => specificPackage != null && HasFileInPackage(specificPackage, path)))
				{
					return ValidationResult.Success;
				}
			}
			else
			{
				// Safe to cast the parent package to UniversalPackage
				var univPackage = validationContext.GetParentInstance<Package>();

				// Check the universal package first. If they provide a valid path, there is no need to check the specific package.
				if (HasFileInPackage(univPackage, path))
				{
					return ValidationResult.Success;
				}

				// Check the specific packages.
				if (HasFileInPackage(fieldOwnerPackage, path))
				{
					return ValidationResult.Success;
				}
			}

			return new ValidationResult("Invalid path. File does not exist in package - \"" + path + "\".",
				validationContext.MemberName.ToSingletonList());
		}

		private bool HasFileInPackage(BasePackage package, string path)
		{
			// Matching uses the whole target path, ignoring case. Null entries mean no match.
			return package.FileSystemEntries != null && package.FileSystemEntries.Any(fse => path
				.Equals(fse.TargetPath, StringComparison.OrdinalIgnoreCase));
		}
	}
}
