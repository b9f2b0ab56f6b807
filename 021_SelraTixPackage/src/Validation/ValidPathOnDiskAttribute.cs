using SelraTix.Commons;
using SelraTix.Package.Metadata;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace SelraTix.Package.Validation
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Validates that the property's value is a valid file path pointing to a file or directory that exists
	/// in the provided location.
	/// </summary>
	[ValidationMetadata(
		Name = "valid path on disk",
		Description =
			"Validates that the property's value is a valid file path pointing to a file or directory that exists "
				+ "in the provided location.")]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ValidPathOnDiskAttribute : ValidPathAttribute
	{
		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// Unlike the base rule, a missing file here is an error.
			var path = value switch
			{
				string stringPath => stringPath,
				IconSource icon => icon.SourcePath,
				_ => null // ignore other types
			};

			if (path.IsEmpty())
			{
				// Exclude null & empty string values. Do not validate them with this rule.
				return ValidationResult.Success;
			}

			// Syntax is checked first, and the base rule lets missing files pass. The
			// GetAttributes call below reports them.
			var baseResult = base.IsValid(value, validationContext);
			if (baseResult != ValidationResult.Success)
			{
				return baseResult;
			}

			try
			{
				File.GetAttributes(path);
				return ValidationResult.Success;
			}
			catch (IOException ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
			{
				// Paths are shown in full so that relative paths can be located.
				return new ValidationResult("File not found - \"" + Path.GetFullPath(path) + "\".",
					validationContext.MemberName.ToSingletonList());
			}
			catch (IOException)
			{
				return new ValidationResult("Invalid file path syntax - \"" + Path.GetFullPath(path) + "\".",
					validationContext.MemberName.ToSingletonList());
			}
		}
	}
}
