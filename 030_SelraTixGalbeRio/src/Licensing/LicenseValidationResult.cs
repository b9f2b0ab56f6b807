/*
 * Holds the result of a license check: a status, its message and an optional decoded License. Four
 * shared instances cover the fixed statuses, and WithLicense sets License on an instance and
 * returns that same instance for chaining.
 */
namespace SelraTix.GalbeRio.Licensing
{
    public class LicenseValidationResult
    {
        public static readonly LicenseValidationResult Valid = new LicenseValidationResult(LicenseStatus.VALID, "License is valid.");
        public static readonly LicenseValidationResult Invalid = new LicenseValidationResult(LicenseStatus.INVALID, "Invalid license.");
        public static readonly LicenseValidationResult Expired = new LicenseValidationResult(LicenseStatus.EXPIRED, "License has expired.");
        public static readonly LicenseValidationResult Inactive = new LicenseValidationResult(LicenseStatus.INACTIVE, "Product is not activated.");

        public LicenseValidationResult(LicenseStatus status, string validationMsg)
        {
            Status = status;
            ValidationMsg = validationMsg;
        }

        public LicenseStatus Status { get; }

        public string ValidationMsg { get; }

        /// <summary>
        /// Set only through WithLicense. It is null when no payload was attached or the payload
        /// could not be read.
        /// </summary>
        public License License { get; private set; }

        public LicenseValidationResult WithLicense(License license)
        {
            License = license;
            return this;
        }
    }
}
