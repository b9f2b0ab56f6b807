/*
 * Holds and validates the settings for signing files through Azure Artifact Signing, loads them
 * from SigningSettings and writes them back, and signs a list of project-relative files. The
 * endpoint is edited as display text, and each change to that text maps a known label back to its
 * URL or passes custom text through unchanged. Sign fetches the certificate and retries once after
 * signing out when the service answers 403. It then writes a manifest file, signs each file with
 * SignTool, and deletes the manifest at the end. Clone copies every field through a private copy
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Azure;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;
using SelraTix.Package;
using SelraTix.Package.Helpers;
using SelraTix.Package.Serialization;
using SelraTix.Signature;
using SelraTix.WinUI.Commons.Controls;
using RequiredAttribute = System.ComponentModel.DataAnnotations.RequiredAttribute;

namespace MasterWrapper.UI.DigitalSignature
{
    internal partial class TrustedSigningViewModel : SigningMethodViewModel
    {
        /// <summary>
        /// Maps each endpoint URL (the key) to its display label (the value); the labels fill the
        /// endpoint picker, and the constructor falls back to the first entry.
        /// </summary>
        public static ReadOnlyDictionary<string, string> Endpoints { get; } = new(new Dictionary<string, string>
        {
            { "https://eus.codesigning.azure.net", "East US - https://eus.codesigning.azure.net" },
            { "https://wcus.codesigning.azure.net", "West Central US - https://wcus.codesigning.azure.net" },
            { "https://wus3.codesigning.azure.net", "West US 3 - https://wus3.codesigning.azure.net" },
            { "https://wus2.codesigning.azure.net", "West US 2 - https://wus2.codesigning.azure.net" },
            { "https://neu.codesigning.azure.net", "North Europe - https://neu.codesigning.azure.net" },
            { "https://weu.codesigning.azure.net", "West Europe - https://weu.codesigning.azure.net" },
        });

        /// <summary>
        /// Derived from EndpointText each time that text changes; this is the value that is saved
        /// and used for signing.
        /// </summary>
        [ObservableProperty]
        public partial string Endpoint { get; set; }

        /// <summary>
        /// The text shown and edited, either a label from Endpoints or a custom URL; empty text
        /// passes ValidEndpoint but fails Required.
        /// </summary>
        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Endpoint is required.")]
        [ValidEndpoint(ErrorMessage = "Endpoint is not a valid URL.")]
        [DataCardMetadata(Name = "Account endpoint", ItemSource = nameof(Endpoints) + "." + nameof(Endpoints.Values))]
        public partial string EndpointText { get; set; }

        partial void OnEndpointTextChanged(string value)
        {
            var key = Endpoints.Where(e => e.Value.Equals(value)).Select(e => e.Key).FirstOrDefault();
            if (key.IsNotEmpty())
            {
                Endpoint = key;
            }
            else
            {
                // Text that is not a known label, such as a typed URL, is used as the endpoint as
                // it stands.
                Endpoint = value;
            }
        }

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Account name is required.")]
        [DataCardMetadata(Name = "Account name")]
        public partial string AccountName { get; set; }

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Certificate profile name is required.")]
        [DataCardMetadata(Name = "Certificate profile name")]
        public partial string CertProfileName { get; set; }

        [ObservableProperty]
        [DataCardMetadata(Name = "CorrelationId (optional)")]
        public partial string CorrelationId { get; set; }

        public TrustedSigningViewModel(SigningSettings signingSettings) : base(signingSettings)
        {
            // With no stored endpoint, the first entry of Endpoints becomes the default.
            Endpoint = signingSettings.TrustedSigningEndpoint.IsNotEmpty() ? signingSettings.TrustedSigningEndpoint : Endpoints.First().Key;
            // A stored URL that is found in Endpoints is shown as its label, and an unknown URL is
            // shown as itself; the change handler then maps the label back to the same Endpoint.
            EndpointText = Endpoint.IsNotEmpty() && Endpoints.TryGetValue(Endpoint, out var endpointText) ? endpointText : Endpoint;
            AccountName = signingSettings.TrustedSigningAccountName;
            CertProfileName = signingSettings.TrustedSigningCertProfileName;
            CorrelationId = signingSettings.TrustedSigningCorrelationId;
        }

        /// <summary>
        /// Copy constructor used by Clone, so an edited copy can be discarded without touching the
        /// original.
        /// </summary>
        private TrustedSigningViewModel(TrustedSigningViewModel self) : base(self)
        {
            Endpoint = self.Endpoint;
            EndpointText = self.EndpointText;
            AccountName = self.AccountName;
            CertProfileName = self.CertProfileName;
            CorrelationId = self.CorrelationId;
        }

        public override string DisplayName => "Azure Artifact Signing";

        public override string ConfigName => "TrustedSigningViewModel";

        public override void Sign(string projectLocation, IEnumerable<string> signables, ProgressCallback progressCallback)
        {
            // signables is enumerated twice, once here for the total and again in the loop below.
            progressCallback.AddTotal(signables.Count());

            var signature = new AzureArtifactSigningSignature
            {
                Endpoint = Endpoint,
                CodeSigningAccountName = AccountName,
                CertificateProfileName = CertProfileName,
                Credentials =
                [
                    AzureArtifactSigningCredentials.SharedTokenCacheCredential,
                    AzureArtifactSigningCredentials.InteractiveBrowserCredential,
                ],
                ManifestFile = Path.Combine(AppTempDirManager.GetTempFilesAltDirPath(), $"manifest-{Guid.NewGuid()}.json"),
            };

            var cert = default(System.Security.Cryptography.X509Certificates.X509Certificate2);
            var hashingAlgorithmName = default(string);
            try
            {
                // First attempt: on a 403 the code signs out so the second attempt can sign in
                // again, a cancellation is swallowed and leaves cert null, and any other error
                // propagates.
                cert = signature.GetAzureArtifactSigningCertificate(progressCallback.CancellationToken);
            }
            catch (Exception e)
            {
                if (e.Unwrap() is RequestFailedException { Status: 403 })
                {
                    DigitalSignatureHelpers.SignOutFromAzureArtifactSigning().GetAwaiter().GetResult();
                }
                else if (e.Unwrap() is not TaskCanceledException)
                {
                    throw;
                }
            }

            try
            {
                // The ??= means this runs only when the first attempt ended in a 403 or a
                // cancellation; a cancellation here again leaves cert null.
                cert ??= signature.GetAzureArtifactSigningCertificate(progressCallback.CancellationToken);
            }
            catch (Exception e)
            {
                if (e.Unwrap() is not TaskCanceledException)
                {
                    throw;
                }
            }

            // Without a certificate nothing is signed and no manifest is written.
            if (cert == null) return;

            // Only the hash algorithm name is needed later, so the certificate is disposed right
            // after reading it.
            using (cert)
            {
                hashingAlgorithmName = cert.GetHashingAlgorithmName();
            }

            try
            {
                // The manifest is written before the loop, and the finally block deletes it after
                // success, failure or early return.
                AzureArtifactSigningManifestSerializer.Serialize(signature);

                var timeout = DigitalSignatureHelpers.GetSigningTimeout();
                progressCallback.AsIndeterminate(false);
                foreach (var signable in signables)
                {
                    // Cancellation is checked between files, so files signed before it stay
                    // signed.
                    if (progressCallback.CancellationToken.IsCancellationRequested) return;

                    var path = Path.Combine(projectLocation, signable);
                    progressCallback.SetMessage(FormatSigningFileMessage(signable));

                    var fileInfo = new FileInfo(path);
                    // The read-only flag is cleared so the signing tool can write into the file,
                    // and it is restored in the finally block.
                    bool isReadOnly = fileInfo.IsReadOnly;
                    if (isReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }

                    // Records whether signing returned normally, which decides how the finally
                    // block restores the flag.
                    bool succeed = false;
                    try
                    {
                        SignTool.SignWithArtifactSigning(path, hashingAlgorithmName!, TimeStampServerUrl, signature.ManifestFile, timeout: timeout, cancellationToken: progressCallback.CancellationToken);
                        succeed = true;
                    }
                    finally
                    {
                        if (isReadOnly)
                        {
                            if (succeed) // leave read only file unmodified on failure
                            {
                                fileInfo.IsReadOnly = true;
                            }
                            else
                            {
                                ActionsExtensions.SafeInvoke(() => fileInfo.IsReadOnly = true); // Best effort to set it back to read only
                            }
                        }
                    }

                    // A file counts as processed only once it is signed; a thrown error ends the
                    // loop before this point.
                    progressCallback.AddProcessed();
                }
            }
            finally
            {
                // Remove manifest file.
                ActionsExtensions.SafeInvoke(() => File.Delete(signature.ManifestFile));
            }
        }

        public override void SaveToSettings()
        {
            // Stores the resolved URL in Endpoint rather than the display text, so the constructor
            // can map it back to a label on the next load.
            SigningSettings.TrustedSigningEndpoint = Endpoint;
            SigningSettings.TrustedSigningAccountName = AccountName;
            SigningSettings.TrustedSigningCertProfileName = CertProfileName;
            SigningSettings.TrustedSigningCorrelationId = CorrelationId;

            base.SaveToSettings();
        }

        public override ISigningMethodViewModel Clone()
        {
            return new TrustedSigningViewModel(this);
        }

        /// <summary>
        /// Accepts empty text (left for Required to reject), any label from Endpoints (labels
        /// contain spaces and would fail as URLs), or whatever ValidUrl accepts; non-string values
        /// pass.
        /// </summary>
        private class ValidEndpointAttribute : ValidationAttribute
        {
            private static readonly SigningMethodViewModel.ValidUrlAttribute ValidUrlAttribute = new();

            public override bool IsValid(object? value)
            {
                if (value is string stringValue)
                {
                    if (stringValue.IsEmpty()) return true;

                    if (Endpoints.Values.Contains(stringValue)) return true;

                    return ValidUrlAttribute.IsValid(stringValue);
                }
                return true;
            }
        }
    }
}
