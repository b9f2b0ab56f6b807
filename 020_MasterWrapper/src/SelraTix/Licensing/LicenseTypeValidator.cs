/*
 * Rejects any license whose Type is not one of the three named LicenseTypes values, such as a
 * value cast from an out-of-range number, with the message "Unsupported license type".
 */
using System;

namespace SelraTix.Licensing
{
    public class LicenseTypeValidator : ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out String validationMsg)
        {
            var status = LicenseStatus.VALID;
            validationMsg = String.Empty;
            if (license.Type != LicenseTypes.Standard &&
                license.Type != LicenseTypes.Trial &&
                license.Type != LicenseTypes.Floating)
            {
                validationMsg = "Unsupported license type";
                status = LicenseStatus.INVALID;
            }
            return status;
        }
    }
}
