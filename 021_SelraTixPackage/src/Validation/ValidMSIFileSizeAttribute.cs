using SelraTix.Commons;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace SelraTix.Package.Validation
{
	/// <summary>
	/// Validation to check if MSI has files which are more than 2GB in size.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ValidMSIFileSizeAttribute : ValidationAttribute
	{
		/// <summary>
		/// Validates the specified value with respect to the current validation attribute.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <param name="validationContext">The <see cref="T:System.ComponentModel.DataAnnotations.ValidationContext" /> instance that provides
		/// context about the validation operation, such as the object and member being validated.</param>
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// The rule only applies when the parent package builds MSI output. Null OutputTypes
			// counts as not MSI.
			var package = validationContext.GetParentInstance<Package>();
			
			if (package == null || package.OutputTypes == null || !package.OutputTypes.Contains(OutputType.Msi))
			{
				// The validation applies only when "msi" is specified as an output type.
				return ValidationResult.Success;
			}

			string sourcePath = value as string;

			if (sourcePath.IsEmpty())
			{
				return ValidationResult.Success;
			}

			// Directories pass here. Only a single existing file is size-checked.
			if (Directory.Exists(sourcePath))
			{
				return ValidationResult.Success;
			}

			// Source path points to a file
			if (File.Exists(sourcePath))
			{
				var fileInfo = new FileInfo(sourcePath);

				// int.MaxValue is 2147483647 bytes, just under 2 GiB. A file of exactly that size
				// still passes.
				if (fileInfo.Length <= int.MaxValue)
				{
					// File size is within proper range.
					return ValidationResult.Success;
				}

				// ErrorMessage is used as the format string. {0} receives the full path.
				return new ValidationResult(
					string.Format(ErrorMessage, Path.GetFullPath(sourcePath)),
					validationContext.MemberName.ToSingletonList());
			};

			// Ignore any other cases
			return ValidationResult.Success;
		}
	}
}
