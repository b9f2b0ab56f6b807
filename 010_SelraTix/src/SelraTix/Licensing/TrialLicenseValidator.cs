/*
 * Runs trial-only checks like the standard validator, but hands the version comparison to
 * MajorVersioValidator before the expiry check. Licenses of any other type return VALID with an
 * empty message.
 */
using SelraTix.Commons;
using System;

namespace SelraTix.Licensing
{
    public class TrialLicenseValidator : ILicenseValidator
    {
        private readonly ExpirationDateValidator expirationDateValidator = new ExpirationDateValidator();
        private readonly MajorVersioValidator majorVersioValidator = new MajorVersioValidator();

        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            LicenseStatus status = LicenseStatus.VALID;
            // Non-trial licenses return with this empty message.
            validationMsg = string.Empty;

            //validate fields that are specific for TRIAL licenses only
            if (license.Type == LicenseTypes.Trial)
            {
                if (this.majorVersioValidator.Validate(license, validationParams, out validationMsg) == LicenseStatus.INVALID)
                {
                    // Replaces whatever message the version validator wrote, so callers see this
                    // fixed text whenever the version check fails.
                    validationMsg = "Entered license does not belong to this version of software";
                    status = LicenseStatus.INVALID;
                }
                else if(this.expirationDateValidator.Validate(license,validationParams,out validationMsg) == LicenseStatus.INVALID)
                    status = LicenseStatus.INVALID;
            }
            return status;
        }
    }
}
