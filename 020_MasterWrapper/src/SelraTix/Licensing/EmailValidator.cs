/*
 * Checks a license against the email given in the validation parameters, returning VALID or
 * INVALID with a message that explains any failure.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace SelraTix.Licensing
{
    public class EmailValidator : ILicenseValidator
    {
        #region Public Methods

        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            LicenseStatus status = LicenseStatus.VALID;
            validationMsg = string.Empty;

            // A null or empty entered email fails here before any comparison, so an empty entry
            // never matches a license without an email.
            if(string.IsNullOrEmpty(validationParams.Email))
            {
                validationMsg = "Email is required";
                status = LicenseStatus.INVALID;
            }
            else if(!string.Equals(validationParams.Email, license.Email, StringComparison.OrdinalIgnoreCase))
            {
                validationMsg = "License does not belong to entered email address";
                status = LicenseStatus.INVALID;
            }

            return status;
        }
        #endregion
    }

}
