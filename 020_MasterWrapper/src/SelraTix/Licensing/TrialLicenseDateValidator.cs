/*
 * Rejects only trial licenses whose expiration date has passed; other license types, and trials
 * without a date, pass.
 */
using System;
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.Licensing
{
    public class TrialLicenseDateValidator : ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out String validationMsg)
        {
            var status = LicenseStatus.VALID;
            validationMsg = String.Empty;
            var today = DateTime.Today;
            if (license.Type == LicenseTypes.Trial)
            {
                // Today is the current date at midnight, so a trial whose ExpirationDate falls on
                // today's date stays valid all day and fails from tomorrow.
                if (license.ExpirationDate.HasValue && today > license.ExpirationDate.GetValueOrDefault())
                {
                    validationMsg = "License has expired";
                    status = LicenseStatus.INVALID;
                }
            }
            return status;
        }

    }
}
