using SelraTix.Commons;
using SelraTix.Package.Metadata;
using System;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Package.Validation
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Publisher must follow "Distinguised Name" format when an MSIX package is built as an unsigned package
	/// (<code>digitalSignature</code> object).
	/// </summary>
	[ValidationMetadata(
		Name = "valid publisher",
		Description =
			"Publisher must follow \"Distinguished Name\" format when MSIX package is built without a digital signature "
				+ "provided in the <code>$.digitalSignature</code> section.")]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ValidPublisherAttribute : ValidationAttribute
	{
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			if (!(value is string publisher))
			{
				return ValidationResult.Success;
			}

			// Values on the MSI section are not checked.
			if (validationContext.ObjectInstance is MsiPackage)
			{
				// This is not an issue for MSI packages
				return ValidationResult.Success;
			}

			if (validationContext.ObjectInstance is Package package)
			{
				// Ok for here. Sanity check in case we are building MSI also (i.e. two different publishers).
				// Signing is set for the package. Not the type.
				if (package.DigitalSignature != null)
				{
					return ValidationResult.Success;
				}

				// Check in MSIX section for the key.
				if (package.Msix != null && package.Msix.DigitalSignature is not null)
				{
					return ValidationResult.Success;
				}

				// This is fine for here also. Publisher is required on MSIX.
				if (package.Msix != null && package.Msix.Publisher.IsNotEmpty())
				{
					return ValidationResult.Success;
				}

				// This is perfectly fine.
				if (package.OutputTypes.IsEmpty() || package.OutputTypes.Contains(OutputType.Msix) == false)
				{
					return ValidationResult.Success;
				}
			}

			// Ok for here. Sanity check in case we are building MSI also (i.e. two different publishers).
			if (validationContext.ObjectInstance is MsixPackage msixPackage
				&& msixPackage.DigitalSignature != null)
			{
				return ValidationResult.Success;
			}

			// The check is only the case-sensitive "CN=" prefix. The rest of the name is not
			// parsed.
			if (publisher.StartsWith("CN="))
			{
				// Publisher follows "Distinguished Name" format.
				return ValidationResult.Success;
			}

			return new ValidationResult(
				"Building MSIX packages without a digital signature ($.digitalSignature section is empty) requires " +
				"publisher to be set in a \"Distinguished Name\" format. E.g. \"CN=Your Corporation, O=Your " +
				"Corporation, L=Redmond, S=Washington, C=US\"",
				validationContext.MemberName.ToSingletonList());
		}
	}
}
