/*
 * Rejects trial licenses whose expiration date lies before today; other licenses and undated
 * trials pass with an empty message.
 */
using System;

namespace SelraTix.Licensing
{
    public class ExpirationDateValidator : ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            LicenseStatus toReturn = LicenseStatus.VALID;
            validationMsg = string.Empty;

            // Today carries no time of day, so the strict comparison below keeps a trial valid
            // through its expiration date.
            DateTime currentDate = DateTime.Today;

            // expiration check for trial licenses
            if (license.Type == LicenseTypes.Trial)
            {
                if (license.ExpirationDate != null && currentDate > license.ExpirationDate)
                {
                    validationMsg = "License has expired";
                    toReturn = LicenseStatus.INVALID;

                }
            }

            return toReturn;
        }
    }
}
