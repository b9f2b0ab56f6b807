/*
 * Stores a license key with its email as a protobuf-serialized file and checks keys against a
 * signing certificate. Validate strips spaces and newlines from the key and verifies its signature
 * with MpSingedXml against the certificate bytes. It then runs the decoded License through a fixed
 * chain of validators and stops at the first one that reports INVALID. File and verification
 * failures come back as false, null or an INVALID result rather than exceptions.
 */
using SelraTix.Commons;
using SelraTix.Security.Cryptography.Xml;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SelraTix.Licensing
{
    public class LicenseService
    {
        /// <summary>
        /// The certificate keys are checked against instead of the embedded one named by CertPath. Only the tests
        /// set it, through LicenseValidationManager.UseCertificate (internal); no program can.
        /// </summary>
        internal byte[]? Certificate { get; init; }

        /// <summary>
        /// File.Create overwrites any existing file at licensePath; any exception during creation
        /// or serialization returns false.
        /// </summary>
        public bool WriteLicenseFile(LicenseFile licenseFile, string licensePath)
        {
            try
            {
                using (var file = File.Create(licensePath))
                {
                    Serializer.Serialize(file, licenseFile);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Returns null both when the file is absent and when it cannot be opened or deserialized,
        /// so callers cannot tell these cases apart.
        /// </summary>
        public LicenseFile? ReadLicenseFile(string licensePath)
        {
            try
            {
                if (File.Exists(licensePath))
                {
                    using (var file = File.OpenRead(licensePath))
                    {
                        return Serializer.Deserialize<LicenseFile>(file);
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// This list is shared by every LicenseService instance and runs in list order. The first
        /// INVALID ends the check, so an email mismatch is reported before a version or trial-date
        /// problem.
        /// </summary>
        private static readonly IReadOnlyCollection<ILicenseValidator> Validators = new List<ILicenseValidator>()
        {
            new EmailValidator(),
            new VersionValidator(),
            new TrialLicenseDateValidator()
        }.AsReadOnly();
        public LicenseValidationResult Validate(LicenseValidationParams validationParams)
        {
            // A null or empty key skips straight to the generic invalid result.
            if (validationParams.LicenseKey.IsNotEmpty())
            {
                try
                {
                    var execAssembly = Assembly.GetExecutingAssembly();
                    using var cardPublickeyStream = new MemoryStream();
                    // The embedded resource is read only when no test certificate is set. A
                    // missing resource makes GetManifestResourceStream return null, and the CopyTo
                    // call on it throws into the catch below.
                    if (Certificate is null)
                        execAssembly.GetManifestResourceStream(validationParams.CertPath)!.CopyTo(cardPublickeyStream);
                    // Only spaces and the platform's newline sequence are removed from the pasted
                    // key; other whitespace such as tabs is kept.
                    var license = MpSingedXml.Verify<License>(
                        validationParams.LicenseKey!.Replace(" ", string.Empty).Replace(Environment.NewLine, string.Empty),
                        Certificate ?? cardPublickeyStream.ToArray());

                    // A null result falls through to the generic "Invalid license key" result.
                    if (license is not null)
                    {
                        foreach (var validator in Validators)
                        {
                            if (validator.Validate(license, validationParams, out var validationMsg) == LicenseStatus.INVALID)
                            {
                                // On rejection the result carries no License, only the failing
                                // validator's message.
                                return new LicenseValidationResult(null, LicenseStatus.INVALID, validationMsg, validationParams.LicenseKey);
                            }
                        }
                        return new LicenseValidationResult(license, LicenseStatus.VALID, null, validationParams.LicenseKey);
                    }
                }
                catch
                {
                }
            }
            // Reached for an empty key, a null verification result or any exception.
            return new LicenseValidationResult(null, LicenseStatus.INVALID, "Invalid license key", validationParams.LicenseKey);
        }
    }
}
