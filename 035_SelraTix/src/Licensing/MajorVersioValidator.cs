/*
 * Rejects a license whose major version is below the running software's major version; otherwise
 * returns VALID with an empty message.
 */
namespace SelraTix.Licensing
{
    public class MajorVersioValidator : ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            LicenseStatus result = LicenseStatus.VALID;
            validationMsg = string.Empty;
            // A major-3 license passes on 2.x and 3.x but fails on 4.x.
            if (license.MajorVersion < validationParams.Version.Major)
            {
                validationMsg = "Entered license does not belong to this version of software";
                result = LicenseStatus.INVALID;
            }
            return result;
        }
    }
}
