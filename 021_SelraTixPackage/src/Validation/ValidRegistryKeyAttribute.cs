/*
 * Checks a registry key string. Empty or null values pass. The key must begin with one of five
 * full hive names, checked case-sensitively; otherwise an error is returned. Next,
 * case-insensitive prefix checks run in a fixed order and return a WarningResult at the first
 * match: HKEY_USERS, HKEY_CURRENT_CONFIG, three HKLM subkeys, then any HKLM key outside SOFTWARE
 * and SYSTEM. Keys that match none of these pass.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Validates that the <code>key</code> property's value is a valid registry key.
	/// Valid registry keys must start with: <code>HKEY_CLASSES_ROOT</code>,
	/// <code>HKEY_CURRENT_USER</code>, <code>HKEY_LOCAL_MACHINE</code>,  <code>HKEY_USERS</code>,
	/// <code>HKEY_CURRENT_CONFIG</code>.
	/// </summary>
	[ValidationMetadata(
		Name = "valid registry key",
		Description =
			"Validates that the <code>key</code> property's value is a valid registry key. "
			+ "Valid registry keys must start with: <code>HKEY_CLASSES_ROOT</code>, <code>HKEY_CURRENT_USER</code>, "
			+ "<code>HKEY_LOCAL_MACHINE</code>,  <code>HKEY_USERS</code>, <code>HKEY_CURRENT_CONFIG</code>.")]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	internal class ValidRegistryKeyAttribute : ValidationAttribute
	{
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// ToString lets a value of any type be checked through its text form. A null value
			// gives null here and passes below.
			var key = value?.ToString();

			if (key.IsEmpty())
			{
				return ValidationResult.Success;
			}

			// See https://github.com/wixtoolset/issues/issues/826
			// "Note: The use of literal string such as "HKLM" are not supported in the core .wxs architecture.
			// Only the full name of the hive is supported. Use [WixUtilExtension] or [RegistrySearch] to
			// query the registry hive with a shorthand hive."
			if (!key.StartsWith("HKEY_CLASSES_ROOT") &&
				!key.StartsWith("HKEY_CURRENT_USER") &&
				!key.StartsWith("HKEY_LOCAL_MACHINE") &&
				!key.StartsWith("HKEY_USERS") &&
				!key.StartsWith("HKEY_CURRENT_CONFIG"))
			{
				// The hive test is a plain case-sensitive prefix check. "hkey_users\\x" is
				// rejected, while "HKEY_USERSX" gets past it.
				return new ValidationResult($"Invalid registry key - \"{key}\".", validationContext.MemberName.ToSingletonList());
			}

			// Any key under HKEY_USERS or HKEY_CURRENT_CONFIG passes the hive check but always
			// comes back with a warning here.
			if (!TryValidateRegistryKey(key, "HKEY_USERS", validationContext, out var warningResult))
			{
				return warningResult;
			}

			if (!TryValidateRegistryKey(key, "HKEY_CURRENT_CONFIG", validationContext, out warningResult))
			{
				return warningResult;
			}

			// See https://stackoverflow.com/a/35284027
			if (!TryValidateRegistryKey(
					key,
					"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall",
					validationContext,
					out warningResult))
			{
				return warningResult;
			}

			if (!TryValidateRegistryKey(
					key,
					"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Active Setup",
					validationContext,
					out warningResult))
			{
				return warningResult;
			}

			// Being a prefix, this also matches "HKEY_LOCAL_MACHINE\\SYSTEM\\ControlSet001\\...".
			// Those keys get this warning, while "HKEY_LOCAL_MACHINE\\SYSTEM\\Setup" continues on
			// to pass.
			if (!TryValidateRegistryKey(
					key,
					"HKEY_LOCAL_MACHINE\\SYSTEM\\ControlSet",
					validationContext,
					out warningResult))
			{
				return warningResult;
			}

			// See https://github.com/wixtoolset/issues/issues/4328#issuecomment-466755356
			if (key.StartsWith("HKEY_LOCAL_MACHINE", StringComparison.OrdinalIgnoreCase) &&
				!key.StartsWith("HKEY_LOCAL_MACHINE\\SOFTWARE", StringComparison.OrdinalIgnoreCase) &&
				!key.StartsWith("HKEY_LOCAL_MACHINE\\SYSTEM", StringComparison.OrdinalIgnoreCase)
				)
			{
				// Reached only by HKLM keys that avoided the warnings above. Example:
				// "HKEY_LOCAL_MACHINE\\HARDWARE\\X" warns here, but
				// "HKEY_LOCAL_MACHINE\\SOFTWARE\\Vendor" does not.
				return new WarningResult(
					"It is not recommended for applications to write registry in HKLM hive outside of "
						+ "\"HKEY_LOCAL_MACHINE\\SOFTWARE\" and \"HKEY_LOCAL_MACHINE\\SYSTEM\" keys.",
					validationContext.MemberName);
			}

			// HKEY_CLASSES_ROOT and HKEY_CURRENT_USER keys always reach this point, as do HKLM
			// keys under SOFTWARE or SYSTEM that are outside the listed subkeys.
			return ValidationResult.Success;
		}

		/// <summary>
		/// Returns false with a WarningResult naming invalidKey when the key starts with it,
		/// ignoring case. Otherwise it returns true with Success, so the out value is assigned in
		/// both cases.
		/// </summary>
		private bool TryValidateRegistryKey(
			string keyToValidate,
			string invalidKey,
			ValidationContext validationContext,
			out ValidationResult validationResult)
		{
			var result = true;
			validationResult = ValidationResult.Success;

			if (keyToValidate.StartsWith(invalidKey, StringComparison.OrdinalIgnoreCase))
			{
				result = false;
				validationResult = new WarningResult(
					"It is not recommended for applications to write registry in \"" + invalidKey + "\" key.",
					validationContext.MemberName);
			}

			return result;
		}
	}
}
