/*
 * Contract for checking a license key string and returning a result.
 */
namespace SelraTix.GalbeRio.Licensing
{
    internal interface ILicenseValidator
    {
        LicenseValidationResult Validate(string licenseKey);
    }
}
