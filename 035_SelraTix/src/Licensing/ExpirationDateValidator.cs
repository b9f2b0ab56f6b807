/*
 * License validator that rejects only trial licenses whose expiration date is set and lies before
 * today, with the message "License has expired". Every other license passes with an empty message.
 */
using SelraTix.Licensing.Base;

namespace SelraTix.Licensing
{
    public class ExpirationDateValidator: ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            LicenseStatus result = LicenseStatus.VALID;
            validationMsg = string.Empty;
            var todaysDate = System.DateTime.Today;

            if (license.Type == LicenseTypes.Trial)
            {
                if (license.ExpirationDate != null)
                {
                    // Today is taken at midnight, so an expiration date equal to today's midnight
                    // still passes.
                    if (todaysDate > license.ExpirationDate)
                    {
                        validationMsg = "License has expired";
                        result = LicenseStatus.INVALID;
                    }
                }
            }

            return result;
        }
    }
}
