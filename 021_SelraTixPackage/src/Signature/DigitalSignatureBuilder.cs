/*
 * Signs a built package and the files it contains, using the package's digital signature settings.
 * Each public method returns without signing when the package has no signature. Otherwise it
 * resolves a signing delegate once and applies it to each path to sign. The delegate either looks
 * up a store certificate by thumbprint, or creates a self-signed certificate file in the output
 * folder and reuses it, then hands the certificate to the sign tool wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using SelraTix.Commons;
using SelraTix.Package;
using SelraTix.Tpw.SignTool;
using SelraTix.WinTrust;
using System.Security.Cryptography;

namespace SelraTix.Signature.Builder
{
    public class DigitalSignatureBuilder : IDigitalSignatureBuilder
    {
        public void SignPackage(BasePackage package, ProgressCallback progressCallback)
        {
            if (package.DigitalSignature == null)
            {
                return;
            }

            // The output file name is joined to the output directory and made absolute against the
            // current directory, so a relative "out" with "pkg.bin" resolves to that directory's
            // out\pkg.bin.
            string signable = Path.GetFullPath(Path.Combine(package.OutputDirectory, package.OutputFileName));

            System.Action<string> signingAction = ResolveSigningAction(package);
            signingAction(signable); // Sign the package here...
        }

        /// <summary>
        /// Signs one file with the package's signature; subjectName is given to the signature as
        /// the description of the signed file.
        /// </summary>
        public void SignFile(BasePackage package, string filePath, ProgressCallback progressCallback, string subjectName)
        {
            if (package.DigitalSignature == null)
            {
                return;
            }

            progressCallback.SetMessage("Signing \"" + Path.GetFullPath(filePath) + "\".");
            System.Action<string> signingAction = ResolveSigningAction(package, subjectName);
            signingAction(filePath);
        }

        public void SignFiles(BasePackage package, ProgressCallback progressCallback)
        {
            if (package.DigitalSignature == null || package.FileSystemEntries.IsEmpty())
            {
                return;
            }

            // Resolved once before the loop, so with a test certificate signature the .pfx is
            // written even when every entry is later skipped.
            System.Action<string> signingAction = ResolveSigningAction(package);
            foreach (FileSystemEntry entry in package.FileSystemEntries)
            {
                // Exclusions are regular expressions matched anywhere in the target path, not the
                // source path. A pattern "\.dll$" skips target "a\b.dll", and a single match skips
                // the entry.
                if (package.DigitalSignature.Exclusions.IsNotEmpty()
                    && package.DigitalSignature.Exclusions.Any(exclusionPattern => Regex.IsMatch(entry.TargetPath, exclusionPattern)))
                {
                    continue;
                }

                // Throws when the source path does not exist; directories are passed over without
                // signing.
                FileAttributes attributes = File.GetAttributes(entry.SourcePath);
                if (!attributes.HasFlag(FileAttributes.Directory))
                {
                    string extension = Path.GetExtension(entry.SourcePath);
                    // Only files with listed extensions are checked, and a file that already
                    // passes the trust check is left as it is.
                    if (FilesWithExtensionsToValidate.Contains(extension) && !VerifyDigitalSiganture(entry.SourcePath))
                    {
                        progressCallback.SetMessage("Signing \"" + Path.GetFullPath(entry.SourcePath) + "\".");
                        signingAction(entry.SourcePath);
                    }
                }
            }
        }

        /// <summary>
        /// Any exception from the trust check counts as untrusted, which makes the caller sign the
        /// file.
        /// </summary>
        private static bool VerifyDigitalSiganture(string file)
        {
            try
            {
                return WinTrustVerifier.IsTrusted(file);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a delegate so certificate setup runs once per call while signing can run for
        /// many paths, with description captured for each one. A thumbprint signature with an empty
        /// thumbprint, or any other signature type, reaches the ArgumentException.
        /// </summary>
        private Action<string> ResolveSigningAction(BasePackage package, string description = null)
        {
            // The signature's type picks the certificate: a store certificate for a thumbprint
            // signature, a generated one for a test certificate signature.
            if (package.DigitalSignature is ThumbprintSignature thumbprintSignature && thumbprintSignature.Thumbprint.IsNotEmpty())
            {
                // The certificate is looked up on each invocation, and its store location and hash
                // algorithm are passed along with the thumbprint.
                return signable =>
                {
                    System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = CertificateHelpers.FindCertificateByThumbprint(thumbprintSignature.Thumbprint, out _, out System.Security.Cryptography.X509Certificates.StoreLocation location);
                    SignToolWrapper.Sign(signable, certificate.GetHashingAlgorithmName(), thumbprintSignature.Thumbprint, package.DigitalSignature.TimestampServer, location, description);
                };
            }
            else if (package.DigitalSignature is TestCertificateSignature)
            {
                string certPath = Path.Combine(package.OutputDirectory, "Self-signed certificate (for testing only).pfx");
                // The build empties the output folder before signing, so it is made again here.
                Directory.CreateDirectory(package.OutputDirectory);
                // The certificate is generated only when the file is absent, so later builds reuse
                // the same key and certificate.
                if (!File.Exists(certPath))
                {
                    using System.Security.Cryptography.ECDsa ecdsa = ECDsa.Create(); // generate asymmetric key pair
                    var certRequest = new System.Security.Cryptography.X509Certificates.CertificateRequest(FormatePublisher(package.Publisher), ecdsa, HashAlgorithmName.SHA256);
                    using System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = certRequest.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(30));

                    File.WriteAllBytes(certPath, certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx));
                }

                // The .pfx is read on every invocation only to pick the hash algorithm; the
                // wrapper gets the file path itself.
                return signable =>
                {
                    using System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = CertificateHelpers.ReadCertificate(certPath);
                    SignToolWrapper.Sign(signable, certificate.GetHashingAlgorithmName(), certPath, timestampServer: package.DigitalSignature.TimestampServer, description: description);
                };
            }

            throw new ArgumentException("Failed to resolve digital signature.");
        }

        /// <summary>
        /// Prefixes "CN=" unless the text already starts with it, so "Build Team" becomes "CN=Build
        /// Team" and "CN=Build Team" stays. The check is case-sensitive, so "cn=X" becomes
        /// "CN=cn=X".
        /// </summary>
        private string FormatePublisher(string publisher)
        {
            if (publisher.StartsWith("CN="))
            {
                return publisher;
            }

            return "CN=" + publisher;
        }

        /// <summary>
        /// The default string comparer is case-sensitive, so ".DLL" or ".Exe" matches no entry.
        /// </summary>
        private static readonly IReadOnlyCollection<string> FilesWithExtensionsToValidate = new HashSet<string>()
        {
            ".cab",
            ".cat",
            ".com",
            ".dll",
            ".exe",
            ".js",
            ".jse",
            ".msi",
            ".msp",
            ".ocx",
            ".ps1",
            ".ps1xml",
            ".psm1",
            ".sys",
            ".vbs",
            ".vbe",
            ".wsf",
        }.AsReadOnly();
    }
}
