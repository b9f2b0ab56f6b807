/*
 * Contract that checks a license against validation parameters and returns a status plus a
 * message.
 */
using SelraTix.Licensing.Model;

namespace SelraTix.Licensing
{
	public interface ILicenseValidator
	{
		LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg);
	}
}
