/*
 * Checks a license against the running software. Non-trial licenses pass with an empty message.
 * Trial licenses must carry the same major version as the running software, and must then pass
 * ExpirationDateValidator.
 */
using SelraTix.Commons;
using System;

namespace SelraTix.Licensing
{
    public class StandardLicenseValidator : ILicenseValidator
    {
        private readonly ExpirationDateValidator expirationDateValidator = new ExpirationDateValidator();
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            // Stays VALID unless the trial branch below sets it. Expiry is checked only when the
            // major version matches, and the expiry validator's message is passed through
            // unchanged.
            LicenseStatus status = LicenseStatus.VALID;
            validationMsg = string.Empty;

            // validate fields that are specific for TRIAL licenses only
            if (license.Type == LicenseTypes.Trial)
            {
                // check if license this license has the same major version
                if (license.MajorVersion != validationParams.Version.Major)
                {
                    validationMsg = "Entered license does not belong to this version of software";
                    status = LicenseStatus.INVALID;
                }
                else if (this.expirationDateValidator.Validate(license, validationParams, out validationMsg) == LicenseStatus.INVALID)
                    status = LicenseStatus.INVALID;
            }
            return status;
        }
    }
}
