/*
 * Checks a license against parameters, returning a status and a message through out.
 */
namespace SelraTix.Licensing;

public interface ILicenseValidator
{
    LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg);
}
