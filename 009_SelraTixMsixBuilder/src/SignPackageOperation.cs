/*
 * Signs the built MSIX package according to the signing settings in the build context, creating a
 * self-signed certificate first when needed. For SelfSigned, any certificate file at
 * CertificatePath is opened with the password to check its expiry, and a fresh ECDSA certificate
 * is written there if the file is missing or expired. The file must be written before signing,
 * because the sign call reads it from that path. None skips signing.
 */
using SelraTix.Commons;
using SelraTix.Package;
using SelraTix.Tpw.SignTool;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SelraTix.Msix.Builder
{
    #region MsixSigningSettings

    public class MsixSigningSettings
    {
        public MsixSigningPreference SigningPreference { get; set; }
        public string CertificatePath { get; set; }
        public System.Security.SecureString CertificatePassword { get; set; }
        public string TimestampServer { get; set; }
    }

    #endregion MsixSigningSettings

    #region MsixSigningPreference

    /// <summary>
    /// SelfSigned and PFX both sign with the file at CertificatePath; they differ only in whether
    /// this code may create that file.
    /// </summary>
    public enum MsixSigningPreference
    {
        None,
        SelfSigned,
        PFX
    }

    #endregion MsixSigningPreference

    internal class SignPackageOperation : IMsixBuildOperation
    {
        #region Methods

        public void Execute(MsixBuildContext context)
        {
            // Signing
            MsixSigningSettings settings = context.SigningSettings;

            // A certificate is generated only for SelfSigned with a path set and no valid file
            // there yet; an existing file is reused while it has not expired, so later builds
            // sign with the same certificate.
            bool certificateExpired = false;
            if (settings.SigningPreference == MsixSigningPreference.SelfSigned && settings.CertificatePath.IsNotEmpty() && File.Exists(settings.CertificatePath))
            {
                using (X509Certificate2 existing = new X509Certificate2(settings.CertificatePath, settings.CertificatePassword))
                {
                    // The comparison uses local time and includes equality, so a certificate whose
                    // end time is exactly now counts as expired.
                    certificateExpired = existing.NotAfter <= System.DateTime.Now;
                }
            }
            if (settings.SigningPreference == MsixSigningPreference.SelfSigned && settings.CertificatePath.IsNotEmpty() && (File.Exists(settings.CertificatePath) == false || certificateExpired))
            {
                using (ECDsa ecdsa = ECDsa.Create())
                {
                    // The subject is the request's publisher; the cast throws if the request is
                    // not a BasePackage.
                    CertificateRequest req = new CertificateRequest(((BasePackage)context.Request).Publisher, ecdsa, HashAlgorithmName.SHA256);
                    // Valid for two days: one created now is replaced by a build two days later.
                    using (X509Certificate2 cert = req.CreateSelfSigned(System.DateTimeOffset.Now, System.DateTimeOffset.Now.AddDays(2)))
                    {
                        // The same password protects the export and the later load, and any
                        // expired file is overwritten.
                        File.WriteAllBytes(settings.CertificatePath, cert.Export(X509ContentType.Pfx, settings.CertificatePassword));
                    }
                }
            }

            if (settings.SigningPreference == MsixSigningPreference.PFX || settings.SigningPreference == MsixSigningPreference.SelfSigned)
            {
                SignToolWrapper.Sign(settings.CertificatePath, settings.CertificatePassword, context.PackagePath, settings.TimestampServer);
            }
        }

        #endregion Methods
    }
}
