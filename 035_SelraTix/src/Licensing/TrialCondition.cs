/*
 * Two license validators split licenses by type: one checks only Trial licenses and the other
 * checks every other type. Each returns VALID for a license outside its type. Both check the major
 * version before expiry, stop at the first failure and report the reason through the out message.
 */
using System;

namespace SelraTix.Licensing
{
	public class TrialLicenseValidator : ILicenseValidator
	{
        readonly ExpirationDateValidator expirationDateValidator = new ExpirationDateValidator();
        readonly MajorVersioValidator majorVersioValidator = new MajorVersioValidator();

        #region ILicenseValidator Members

        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            LicenseStatus retVal = LicenseStatus.VALID;

            validationMsg = string.Empty;

            // Non-trial licenses leave retVal VALID and the message empty, so this validator can
            // run beside the standard one without rejecting them.
            if (license.Type == LicenseTypes.Trial)
            {
                if (majorVersioValidator.Validate(license, validationParams, out validationMsg) == LicenseStatus.INVALID)
                {
                    // The version validator's own message is replaced with a fixed one, while the
                    // expiry branch keeps whatever message ExpirationDateValidator wrote.
                    validationMsg = "Entered license does not belong to this version of software";
                    retVal = LicenseStatus.INVALID;
                }
                else if (expirationDateValidator.Validate(license, validationParams, out validationMsg) == LicenseStatus.INVALID)
                {
                    retVal = LicenseStatus.INVALID;
                }
            }

            return retVal;
        }

        #endregion
    }

    public class StandardLicenseValidator : ILicenseValidator
    {
        readonly ExpirationDateValidator expirationDateValidator = new ExpirationDateValidator();

        #region ILicenseValidator Members

        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            LicenseStatus retVal = LicenseStatus.VALID;

            validationMsg = string.Empty;

            if (license.Type != LicenseTypes.Trial)
            {
                // Only the major part is compared: a license for major 3 fails on version 4.1 but
                // passes on 3.9, whatever the minor or build.
                if (license.MajorVersion != validationParams.Version.Major)
                {
                    validationMsg = "Entered license does not belong to this version of software";
                    retVal = LicenseStatus.INVALID;
                }
                else if (expirationDateValidator.Validate(license, validationParams, out validationMsg) == LicenseStatus.INVALID)
                {
                    retVal = LicenseStatus.INVALID;
                }
            }

            return retVal;
        }

        #endregion
    }
}
