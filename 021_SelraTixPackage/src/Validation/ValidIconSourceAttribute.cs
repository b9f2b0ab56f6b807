using System;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Validates that the property's value is a valid source from which to extract an icon. Valid sources
	/// for the property's value include <code>.ico</code>, <code>.png</code>, <code>.exe</code>, and
	/// <code>.dll</code> files.
	/// </summary>
	[ValidationMetadata(
		Name = "valid icon source",
		Description = "Validates that the property's value is a valid source from which to extract an icon. "
				+ "Valid sources for the property's value include <code>.ico</code>, <code>.png</code>, "
				+ "<code>.exe</code>, and <code>.dll</code> files.")]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ValidIconSourceAttribute : ValidationAttribute
	{
		private static readonly ValidPathOnDiskAttribute ValidPathOnDiskAttribute = new ValidPathOnDiskAttribute();

		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// Strings are parsed asking for an invalid result, so a path whose icon cannot be read
			// still gives an IconSource (without Icon) that the checks below report; an empty path
			// leaves this null.
			IconSource? iconSource = null;

			switch (value)
			{
				case string stringPath:
					iconSource = IconSource.FromPath(stringPath, returnInvalid: true);
					break;

				case IconSource icon:
					iconSource = icon;
					break;
			}

			// No icon is normally fine. The exception is an MSI build with an updater, which
			// requires Msi.Icon to be set.
			if (iconSource == null)
			{
				// Check for Msi Updater scenario. Check if icon is provided.
				if (validationContext.ObjectInstance is Package package)
				{
					if (package.Msi?.Updater != null)
					{
						if (package.Msi?.Icon == null
							&& package.OutputTypes.IsNotEmpty()
							&& package.OutputTypes.Contains(OutputType.Msi))
						{
							return new ValidationResult(
								"Icon is required when building MSI packages with an updater.",
								validationContext.MemberName.ToSingletonList());
						}
					}
				}

				return ValidationResult.Success;
			}

			// An icon already loaded in memory needs no file checks.
			if (iconSource.Icon != null)
			{
				// In-memory Icon values are supported.
				return ValidationResult.Success;
			}

			if (iconSource.SourcePath.IsEmpty())
			{
				return new ValidationResult(
					$"Invalid icon source path - \"{iconSource.SourcePath},{iconSource.Index}\".",
					validationContext.MemberName.ToSingletonList());
			}

			// The extension check runs before the disk check, so a wrong type is reported even if
			// the file exists.
			var sourceExt = iconSource.SourcePath.GetPathExtensionOrDefault(string.Empty);

			if (!".ico".Equals(sourceExt, StringComparison.OrdinalIgnoreCase)
				&& !".png".Equals(sourceExt, StringComparison.OrdinalIgnoreCase)
				&& !".exe".Equals(sourceExt, StringComparison.OrdinalIgnoreCase)
				&& !".dll".Equals(sourceExt, StringComparison.OrdinalIgnoreCase))
			{
				return new ValidationResult(
					"Invalid icon file type. Allowed file types for icons are \".ico\", \".png\", \".exe\", or \".dll\".",
					validationContext.MemberName.ToSingletonList());
			}

			// The original value is passed, not the parsed path. ValidPathOnDisk unwraps
			// IconSource itself.
			var iconPathOnDiskValidationResult = ValidPathOnDiskAttribute.GetValidationResult(
				value,
				validationContext);

			if (iconPathOnDiskValidationResult != null)
			{
				return iconPathOnDiskValidationResult;
			}

			return new ValidationResult(
				$"Invalid icon source path. Cannot resolve a valid icon from \"{iconSource.SourcePath}," +
					$"{iconSource.Index}\".",
				validationContext.MemberName.ToSingletonList());
		}
	}
}
