/*
 * Keeps the license state for one product and version. It builds validation parameters, hands them
 * to LicenseService and remembers the outcome. A validation that produced a VALID License becomes
 * the last successful attempt, which GetLicense, IsValid and the edition and type strings all
 * read. The last attempt is also recorded separately, whether it succeeded or failed.
 * ValidateFromFile reloads a stored key, and ValidateAndCreateLicense checks a newly entered key
 * and writes it to disk.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using SelraTix.Commons;
using SelraTix.Security.Cryptography.Xml;

namespace SelraTix.Licensing
{
    public class LicenseValidationManager
    {
        private readonly string _product;
        private readonly Version _version;
        private readonly string _certPath;
        /// <summary>
        /// Not readonly, because UseCertificate replaces it.
        /// </summary>
        private LicenseService _licenseService = new LicenseService();

        /// <summary>
        /// Survives later failed attempts, so a bad new key does not revoke a license that already
        /// validated.
        /// </summary>
        private LicenseValidationResult? _lastSuccessfulValidationAttempt;
        private LicenseValidationResult? _lastValidationAttempt;


        public LicenseValidationManager(string product, Version version, string certPath)
        {
            _product = product;
            _version = version;
            _certPath = certPath;
        }



        /// <summary>
        /// True for multi-product or trial licenses, following the rules in GetLicenseEdition.
        /// </summary>
        public bool IsProLicense => GetLicenseEdition().Equals("Professional");

        public bool IsTrialLicense => GetLicenseType().Equals("Trial");

        public LicenseValidationResult? LastSuccessfulValidationAttempt => _lastSuccessfulValidationAttempt;
        public LicenseValidationResult? LastValidationAttempt => _lastValidationAttempt;


        public void ValidateFromFile(string licensePath)
        {
            var licenseFile = _licenseService.ReadLicenseFile(licensePath);
            // A missing or unreadable file leaves both stored attempts unchanged.
            if (licenseFile is not null)
            {
                var validationParams = LicenseValidationParams.Create(licenseFile.LicenseKey, licenseFile.Email, _product, _version, _certPath);
                var result = _licenseService.Validate(validationParams);
                if (result.License is not null && result.Status == LicenseStatus.VALID)
                {
                    _lastSuccessfulValidationAttempt = result;
                }

                _lastValidationAttempt = result;
            }
        }


        public void ValidateAndCreateLicense(String key, String email, String licensePath)
        {
            var validationParams = LicenseValidationParams.Create(key, email, _product, _version, _certPath);
            var result = _licenseService.Validate(validationParams);
            if (result.License is not null && result.Status == LicenseStatus.VALID)
            {
                var licenseFile = new LicenseFile
                {
                    LicenseKey = key,
                    Email = email,
                };

                // A key that validated but could not be written is recorded as an INVALID attempt
                // and does not replace the last successful one.
                if (!_licenseService.WriteLicenseFile(licenseFile, licensePath))
                {
                    result = new LicenseValidationResult(null, LicenseStatus.INVALID, "Failed to create license file on disk", key);
                }
                else
                {
                    _lastSuccessfulValidationAttempt = result;
                }
            }
            _lastValidationAttempt = result;
        }

        public string GetLicenseEdition()
        {
            var license = GetLicense();
            // A trial, or a license covering two or more products, reports "Professional".
            // Otherwise the Type is turned into a string, and with no license the result is
            // "Standard".
            if (license?.Products.Count > 1 || license?.Type == LicenseTypes.Trial)
                return "Professional";

            return license?.Type.SafeToString() ?? "Standard";
        }

        public string GetLicenseType()
        {
            var license = GetLicense();
            if (license?.Type == LicenseTypes.Trial)
                return "Trial";

            if (license?.Type == LicenseTypes.Floating)
                return "Floating";

            if (license?.Type == LicenseTypes.Standard)
                return "Per User";

            // Reached when no validation has succeeded yet.
            return "Free";
        }

        public LicenseValidationResult Validate(string key, string email)
        {
            var validationParams = LicenseValidationParams.Create(key, email, _product, _version, _certPath);
            // Only checks the key; neither stored attempt changes and nothing is written.
            return _licenseService.Validate(validationParams);
        }

        public License? GetLicense()
        {
            return _lastSuccessfulValidationAttempt?.License;
        }

        public bool IsValid()
        {
            // Stays true once any validation has succeeded, even if later attempts fail.
            return _lastSuccessfulValidationAttempt is not null;
        }

        /// <summary>
        /// For the tests only (internal, visible to SelraTix.Tests): keys are then checked against the certificate
        /// the test made (null: the embedded one again), and what validated before is forgotten.
        /// </summary>
        internal void UseCertificate(byte[]? certificate)
        {
            _licenseService = new LicenseService { Certificate = certificate };
            _lastSuccessfulValidationAttempt = null;
            _lastValidationAttempt = null;
        }
    }
}
