/*
 * Signs the built package. For the self-signed preference it first ensures a usable certificate
 * file exists at CertificatePath, generating a fresh one when needed. For the PFX or self-signed
 * preference it then hands the certificate, password, package path and timestamp server to
 * SignToolWrapper; with None nothing happens.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using SelraTix.Commons;
using SelraTix.Tpw.SignTool;

using static SelraTix.Msix.Builder.MsixSigningPreference;

namespace SelraTix.Msix.Builder
{
    internal class SignPackageOperation : IMsixBuildOperation
    {
        /// <summary>
        /// Creates a certificate only when self-signing is chosen, a path is given, and no file
        /// exists there yet or it has expired. An existing file is otherwise reused as it is.
        /// </summary>
        public void Execute(MsixBuildContext context)
        {
            var request = context.Request;
            var certificateExpired = false;
            if (request.SigningPreference == SelfSigned && request.CertificatePath.IsNotEmpty() && File.Exists(request.CertificatePath))
            {
                // A wrong password or unreadable file throws here, before any file is written.
                using (var existing = new X509Certificate2(request.CertificatePath, request.CertificatePassword))
                {
                    // NotAfter is reported in local time, matching DateTime.Now.
                    certificateExpired = existing.NotAfter <= DateTime.Now;
                }
            }

            if (request.SigningPreference == SelfSigned &&
                request.CertificatePath.IsNotEmpty() &&
                (!File.Exists(request.CertificatePath) || certificateExpired))
            {
                using (var rsa = ECDsa.Create())
                {
                    // Publisher is parsed as an X.500 distinguished name for the certificate
                    // subject, so it must be in that form or the constructor throws.
                    var certificateRequest = new CertificateRequest(request.Publisher, rsa, HashAlgorithmName.SHA256);
                    // Valid from now until two days later, so a file generated today counts as
                    // expired, and is regenerated, on any run at least two days on.
                    using (var certificate = certificateRequest.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(2)))
                    {
                        // Overwrites the file with a PFX holding the new private key, protected by
                        // CertificatePassword, so the signing call below can use it.
                        File.WriteAllBytes(request.CertificatePath, certificate.Export(X509ContentType.Pfx, request.CertificatePassword));
                    }
                }
            }

            if (request.SigningPreference == PFX || request.SigningPreference == SelfSigned)
            {
                SignToolWrapper.Sign(request.CertificatePath, request.CertificatePassword, request.PackagePath, request.TimestampServer);
            }

        }
    }
}
