/*
 * Checks a license against the email entered by the user. An empty email, or one that differs from
 * license.Email when compared ordinally ignoring case, gives INVALID with a message; otherwise the
 * result is VALID with an empty message.
 */
using System;
using SelraTix.Commons;

namespace SelraTix.Licensing
{
    public class EmailValidator : ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            LicenseStatus result = LicenseStatus.VALID;
            validationMsg = string.Empty;

            if (string.IsNullOrEmpty(validationParams.Email))
            {
                validationMsg = "Email is required";
                result = LicenseStatus.INVALID;
            }
            else if (!string.Equals(validationParams.Email, license.Email, StringComparison.OrdinalIgnoreCase))
            {
                validationMsg = "License does not belong to entered email address";
                result = LicenseStatus.INVALID;
            }


            return result;
        }
    }
}
