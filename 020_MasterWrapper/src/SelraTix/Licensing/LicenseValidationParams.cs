using System;

namespace SelraTix.Licensing
{
    /// <summary>
    /// What one validation needs: the key and email entered, the running product and version, and the
    /// name of the embedded certificate the key must be signed for.
    /// </summary>
    public class LicenseValidationParams
    {
        public string? LicenseKey { get; private set; }
        public string? Email { get; private set; }
        public string Product { get; private set; } = string.Empty;
        public Version Version { get; private set; } = new Version();
        public string CertPath { get; private set; } = string.Empty;

        public static LicenseValidationParams Create(string? licenseKey, string? email, string product, Version version, string certPath)
        {
            return new LicenseValidationParams
            {
                LicenseKey = licenseKey,
                Email = email,
                Product = product,
                Version = version,
                CertPath = certPath
            };
        }
    }
}
