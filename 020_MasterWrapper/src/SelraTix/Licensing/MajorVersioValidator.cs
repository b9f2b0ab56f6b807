namespace SelraTix.Licensing
{
    /// <summary>
    /// Major version validator - Validates that the license belongs to the application's major version
    /// </summary>
    public class MajorVersioValidator : ILicenseValidator
    {
        /// <summary>
        /// Gets the validation status
        /// </summary>
        /// <returns>VALID if the license covers this major version else INVALID</returns>
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out string validationMsg)
        {
            LicenseStatus status = LicenseStatus.VALID;

            // The out message stays empty whenever the status is VALID.
            validationMsg = string.Empty;


            // Only an older major version is rejected; a license whose MajorVersion equals or
            // exceeds the running version's Major passes. Example: license 3 with version 4.2
            // fails, license 5 passes.
            if (license.MajorVersion < validationParams.Version.Major)
            {
                validationMsg = "Entered license does not belong to this version of software";
                status = LicenseStatus.INVALID;
            }

            return status;
        }
    }
}
