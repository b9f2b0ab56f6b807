/*
 * Accepts a license only when the caller's email matches the license's email, ignoring case, and
 * reports failure through the returned status and message.
 */
using System;

namespace SelraTix.Licensing {
    public class EmailValidator : ILicenseValidator {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg) {
            var status = LicenseStatus.VALID;
            validationMsg = string.Empty;

            if (string.IsNullOrEmpty(validationParams.Email)) {
                validationMsg = "Email is required";
                status = LicenseStatus.INVALID;
            }

            // This is not an else branch, so when both checks fail this message replaces "Email is
            // required". That message survives only when both emails are null or both are empty.
            if (!string.Equals(validationParams.Email, license.Email, StringComparison.OrdinalIgnoreCase)) {
                validationMsg = "License does not belong to entered email address";
                status = LicenseStatus.INVALID;
            }

            return status;
        }
    }
}
