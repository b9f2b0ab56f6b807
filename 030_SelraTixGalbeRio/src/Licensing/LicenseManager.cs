/*
 * Finds, checks and stores license keys kept as files at a per-user path and an all-users path,
 * handing signature and expiry checks to LicenseValidator. Validate works out a result once and
 * caches it, so later calls return the same object even if the files change. Activate checks a key
 * first and, only if it is valid, writes it to one of the two paths and replaces the cache.
 */
using System.IO;
using Microsoft.IdentityModel.Tokens;

namespace SelraTix.GalbeRio.Licensing
{
    public class LicenseManager
    {
        private readonly string _userLicenseLocation;
        private readonly string _allUsersLicenseLocation;
        private readonly ILicenseValidator _licenseValidator;

        /// <summary>
        /// Cache shared by Validate and Activate; it stays null until Validate runs or an
        /// activation succeeds.
        /// </summary>
        private LicenseValidationResult _lastValidationAttempt;

        public LicenseManager(
            string userLicenseLocation,
            string allUsersLicenseLocation,
            string securityHeader,
            SecurityKey securityKey)
        {
            _userLicenseLocation = userLicenseLocation;
            _allUsersLicenseLocation = allUsersLicenseLocation;
            _licenseValidator = new LicenseValidator(securityHeader, securityKey);
        }

        /// <summary>
        /// Picks one result by priority: user VALID, all-users VALID, user INVALID, all-users
        /// INVALID, otherwise the user result. For example, a missing user file (INACTIVE) with an
        /// expired all-users file returns INACTIVE, while an INVALID user file with a VALID
        /// all-users file returns VALID.
        /// </summary>
        public LicenseValidationResult Validate()
        {
            if (_lastValidationAttempt != null)
                return _lastValidationAttempt;

            var userValidationResult = Validate(_userLicenseLocation);
            if (userValidationResult.Status == LicenseStatus.VALID)
            {
                _lastValidationAttempt = userValidationResult;
                return _lastValidationAttempt;
            }

            var allUsersValidationResult = Validate(_allUsersLicenseLocation);
            if (allUsersValidationResult.Status == LicenseStatus.VALID)
            {
                _lastValidationAttempt = allUsersValidationResult;
                return _lastValidationAttempt;
            }

            if (userValidationResult.Status == LicenseStatus.INVALID)
            {
                _lastValidationAttempt = userValidationResult;
                return _lastValidationAttempt;
            }

            if (allUsersValidationResult.Status == LicenseStatus.INVALID)
            {
                _lastValidationAttempt = allUsersValidationResult;
                return _lastValidationAttempt;
            }

            _lastValidationAttempt = userValidationResult;
            return _lastValidationAttempt;
        }

        /// <summary>
        /// For invalid or expired keys, nothing is written and the cache is left alone. For valid
        /// keys, a missing directory is created first and any existing file at the target path is
        /// overwritten.
        /// </summary>
        public LicenseValidationResult Activate(string licenseKey, bool activateForAllUsers = false)
        {
            var validationResult = _licenseValidator.Validate(licenseKey);
            if (validationResult.Status == LicenseStatus.VALID)
            {
                var licenseLocation = GetLicenseLocation(activateForAllUsers);
                var directory = Path.GetDirectoryName(licenseLocation);
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                File.WriteAllText(licenseLocation, licenseKey);
                _lastValidationAttempt = validationResult;
            }
            return validationResult;
        }

        /// <summary>
        /// A missing file counts as INACTIVE, not INVALID. The file contents reach the validator
        /// unchanged, including any surrounding whitespace or line breaks.
        /// </summary>
        private LicenseValidationResult Validate(string licenseLocation)
        {
            if (!File.Exists(licenseLocation))
                return LicenseValidationResult.Inactive;

            var licenseKey = File.ReadAllText(licenseLocation);
            return _licenseValidator.Validate(licenseKey);
        }

        private string GetLicenseLocation(bool activateForAllUsers)
        {
            if (activateForAllUsers)
                return _allUsersLicenseLocation;

            return _userLicenseLocation;
        }
    }
}
