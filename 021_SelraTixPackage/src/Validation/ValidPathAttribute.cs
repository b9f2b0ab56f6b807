using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Validates that the property's value is a valid file system path and does not contain any illegal characters.
	/// This validator does not check the entry's existence on disk.
	/// </summary>
	[ValidationMetadata(
		Name = "valid path",
		Description = "Validates that the property's value is a valid file system path and does not contain any illegal characters. "
			+ "This validator does not check the entry's existence on disk.")]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ValidPathAttribute : ValidationAttribute
	{
		// @see https://msdn.microsoft.com/en-us/library/windows/desktop/aa363160.aspx
		private const int ErrorDeviceNotReady = unchecked((int) 0x80070015);

		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// IconSource values are validated by their SourcePath. Other types fall to null and
			// pass.
			var path = value switch
			{
				string stringPath => stringPath,
				IconSource icon => icon.SourcePath,
				_ => null // ignore other types
			};

			if (path.IsEmpty())
			{
				// Break here. Allow empty strings or IconSources with empty SourcePath.
				return ValidationResult.Success;
			}

			// A trailing dot is rejected before the file system call, which would not report it.
			if (path.EndsWith("."))
			{
				return new ValidationResult(
					"Invalid file path syntax. File paths cannot end with a dot - \"" + path + "\".",
					validationContext.MemberName.ToSingletonList());
			}

			try
			{
				// GetAttributes is used for syntax only. Missing files and not-ready devices are
				// accepted.
				File.GetAttributes(path);
				return ValidationResult.Success;
			}
			catch (IOException ex) when (ex is FileNotFoundException
				|| ex is DirectoryNotFoundException
				|| ex.HResult == ErrorDeviceNotReady)
			{
				// This can occur for relative path targets
				return ValidationResult.Success;
			}
			catch (Exception ex) when (ex is IOException
				|| ex is ArgumentException
				|| ex is NotSupportedException
				|| ex is UnauthorizedAccessException)
			{
				// Any other IO failure, or a path the call rejects or is denied, is treated as bad
				// syntax, and the HResult is included in the message.
				return new ValidationResult(
					$"Invalid file path syntax - \"{path}\". {ex.HResult}",
					validationContext.MemberName.ToSingletonList());
			}
		}
	}
}
