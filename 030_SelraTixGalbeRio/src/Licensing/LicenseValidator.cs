/*
 * Checks a license key as the payload and signature of a JSON Web Token whose header is supplied
 * separately, using the given signing key with issuer and audience checks turned off. Validate
 * rebuilds the full token and maps the handler's outcome to VALID, EXPIRED or INVALID. In each of
 * these cases it also decodes the payload into a License, whether or not the signature held.
 */
using System;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using System.Text;
using System.Text.Json;

namespace SelraTix.GalbeRio.Licensing
{
    internal sealed class LicenseValidator : ILicenseValidator
    {
        /// <summary>
        /// Encoded JWT header segment prepended to every key, so stored keys need to hold only the
        /// payload and signature.
        /// </summary>
        private readonly string _securityHeader;
        private readonly JsonWebTokenHandler _jsonWebTokenHandler;
        private readonly TokenValidationParameters _tokenValidationParameters;

        public LicenseValidator(string securityHeader, SecurityKey securityKey)
        {
            _securityHeader = securityHeader;
            _jsonWebTokenHandler = new JsonWebTokenHandler();
            _tokenValidationParameters = new TokenValidationParameters
            {
                IssuerSigningKey = securityKey,
                ValidateAudience = false,
                ValidateIssuer = false
            };
        }

        public LicenseValidationResult Validate(string licenseKey)
        {
            if (string.IsNullOrEmpty(licenseKey))
                return LicenseValidationResult.Invalid;

            // The key is expected as payload.signature, so joining gives header.payload.signature,
            // the three-part form the handler reads. The async check is waited on synchronously,
            // so the caller blocks until it finishes.
            var tokenValidationResult = _jsonWebTokenHandler.ValidateTokenAsync(_securityHeader + "." + licenseKey, _tokenValidationParameters).GetAwaiter().GetResult();

            if (tokenValidationResult.IsValid)
            {
                var license = TryReadLicense(licenseKey);
                return LicenseValidationResult.Valid.WithLicense(license);
            }

            // Expiry is told apart from other failures by the exception type, so a correctly
            // signed but expired key reports EXPIRED instead of INVALID.
            if (tokenValidationResult.Exception is SecurityTokenExpiredException)
            {
                var license = TryReadLicense(licenseKey);
                return LicenseValidationResult.Expired.WithLicense(license);
            }

            // The payload is still decoded here, so this License comes from data that failed
            // validation.
            var invalidLicense = TryReadLicense(licenseKey);
            return LicenseValidationResult.Invalid.WithLicense(invalidLicense);
        }

        /// <summary>
        /// Returns null instead of throwing for empty input, for keys with fewer than two segments,
        /// or for any decoding or JSON failure.
        /// </summary>
        private static License TryReadLicense(string licenseKey)
        {
            if (string.IsNullOrEmpty(licenseKey))
                return null;

            var parts = licenseKey.Split('.');
            if (parts.Length < 2)
                return null;

            try
            {
                // parts[0] is the base64url payload; swapping - and _ back to + and / restores
                // standard Base64 for Convert.FromBase64String.
                var encodedPayload = parts[0].Replace('-', '+').Replace('_', '/');
                // Padding brings the length up to a multiple of 4. For 22 characters, (4 - 22 % 4)
                // % 4 = 2, so two '=' are added; for 24 characters the outer % 4 turns 4 into 0,
                // so none are added.
                var payload = Convert.FromBase64String(encodedPayload.PadRight(encodedPayload.Length + (4 - encodedPayload.Length % 4) % 4, '='));
                var licenseJson = Encoding.UTF8.GetString(payload);
                return JsonSerializer.Deserialize<License>(licenseJson);
            }
            catch
            {
                // If anything goes wrong, return null.
                return null;
            }
        }
    }
}
