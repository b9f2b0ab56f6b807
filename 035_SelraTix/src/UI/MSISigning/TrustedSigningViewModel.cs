/*
 * Signing method that signs through Azure Artifact Signing. It edits the endpoint, account name,
 * certificate profile name and correlation ID, and writes them back to the shared signing settings
 * on Save. At sign time it fetches the profile's certificate, writes a manifest file to the temp
 * directory and runs SignTool with it. The endpoint is stored as a URL but shown and edited
 * through EndpointText, which swaps known URLs for their region labels and back; custom URLs
 * outside the known list are kept as typed.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Azure;
using SelraTix.Commons;
using SelraTix.Package;
using SelraTix.Package.Helpers;
using SelraTix.Package.Serialization;
using SelraTix.Presentation;
using SelraTix.Signature;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SelraTix.UI.MSISigning
{
    internal class TrustedSigningViewModel : SigningMethodViewModel
    {
        private string _endpoint;
        private string _accountName;
        private string _certProfileName;
        private string _correlationId;

        /// <summary>
        /// Known endpoints, keyed by URL with a region label as the value; the labels are what
        /// EndpointText shows and accepts.
        /// </summary>
        public static ReadOnlyDictionary<string, string> Endpoints { get; } = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>
        {
            ["https://eus.codesigning.azure.net"] = "East US - https://eus.codesigning.azure.net",
            ["https://wcus.codesigning.azure.net"] = "West Central US - https://wcus.codesigning.azure.net",
            ["https://wus3.codesigning.azure.net"] = "West US 3 - https://wus3.codesigning.azure.net",
            ["https://wus2.codesigning.azure.net"] = "West US 2 - https://wus2.codesigning.azure.net",
            ["https://neu.codesigning.azure.net"] = "North Europe - https://neu.codesigning.azure.net",
            ["https://weu.codesigning.azure.net"] = "West Europe - https://weu.codesigning.azure.net"
        });

        public TrustedSigningViewModel(SigningSettings signingSettingsConfig) : base(signingSettingsConfig)
        {
            _endpoint = signingSettingsConfig.TrustedSigningEndpoint;
            _accountName = signingSettingsConfig.TrustedSigningAccountName;
            _certProfileName = signingSettingsConfig.TrustedSigningCertProfileName;
            _correlationId = signingSettingsConfig.TrustedSigningCorrelationId;

            // Falls back to the first known endpoint when the settings hold none. It is assigned
            // through the property so change notification fires, even though the field was already
            // set from the same setting.
            Endpoint = signingSettingsConfig.TrustedSigningEndpoint.IsNotEmpty() ? signingSettingsConfig.TrustedSigningEndpoint : Endpoints.Select(x => x.Key).FirstOrDefault();
        }

        [PropertyValidator(nameof(EndpointText), Validator = typeof(FieldRequiredValidator), Error = "Endpoint is required.", UpdateSourceOnError = true)]
        [PropertyValidator(nameof(EndpointText), Validator = typeof(EndpointFormatValidator), Error = "Endpoint is not a valid URL.", UpdateSourceOnError = true)]
        public string EndpointText
        {
            // A known URL gives its label, any other non-empty URL is shown as stored, and an
            // empty endpoint gives null.
            get
            {
                if (Endpoint.IsEmpty())
                    return null;

                if (Endpoints.TryGetValue(Endpoint, out var value))
                    return value;

                return Endpoint;
            }
            set
            {
                var key = Endpoints.Where(e => e.Value.Equals(value)).Select(e => e.Key).FirstOrDefault();

                if (key.IsNotEmpty())
                    Endpoint = key;
                else
                    Endpoint = value;

                // Raised by hand because the value is kept in Endpoint, not in a field of this
                // property.
                OnPropertyChanged(nameof(EndpointText));
            }
        }

        [PropertyValidator(nameof(AccountName), Validator = typeof(FieldRequiredValidator), Error = "Account name is required.", UpdateSourceOnError = true)]
        public string AccountName
        {
            get => _accountName;
            set => SetProperty(ref _accountName, value);
        }

        [PropertyValidator(nameof(CertProfileName), Validator = typeof(FieldRequiredValidator), Error = "Certificate profile name is required.", UpdateSourceOnError = true)]
        public string CertProfileName
        {
            get => _certProfileName;
            set => SetProperty(ref _certProfileName, value);
        }

        /// <summary>
        /// Optional: unlike the other fields it has no validator, and it is saved but not used by
        /// Sign.
        /// </summary>
        public string CorrelationId
        {
            get => _correlationId;
            set => SetProperty(ref _correlationId, value);
        }

        public override string DisplayName => "Sign with Azure Artifact Signing";

        /// <summary>
        /// Holds the endpoint URL; a known label set through EndpointText is converted to its URL
        /// before it lands here.
        /// </summary>
        private string Endpoint
        {
            get => _endpoint;
            set => SetProperty(ref _endpoint, value);
        }

        internal override void Save()
        {
            // The base call stores the timestamp URL first, then the Artifact Signing fields
            // follow.
            base.Save();

            SigningSettings.TrustedSigningEndpoint = Endpoint;
            SigningSettings.TrustedSigningAccountName = AccountName;
            SigningSettings.TrustedSigningCertProfileName = CertProfileName;
            SigningSettings.TrustedSigningCorrelationId = CorrelationId;
        }

        internal override void Sign(string signable)
        {
            // Credentials are listed with the shared token cache ahead of the interactive browser
            // credential. The manifest name includes a new GUID, so repeated signings do not
            // overwrite each other's file.
            var signature = new AzureArtifactSigningSignature
            {
                Endpoint = Endpoint,
                CodeSigningAccountName = AccountName,
                CertificateProfileName = CertProfileName,
                Credentials = new List<AzureArtifactSigningCredentials>
            {
                AzureArtifactSigningCredentials.SharedTokenCacheCredential,
                AzureArtifactSigningCredentials.InteractiveBrowserCredential
            },
                ManifestFile = Path.Combine(AppTempDirManager.GetTempFileDirPath(), $"manifest-{Guid.NewGuid()}.json")
            };

            X509Certificate2 certificate;

            try
            {
                certificate = DigitalSignatureHelpers.GetAzureArtifactSigningCertificate(signature);
            }
            catch (Exception e) when (e.Unwrap() is RequestFailedException { Status: 403 })
            {
                DigitalSignatureHelpers.SignOutFromAzureArtifactSigning().GetAwaiter().GetResult();

                certificate = DigitalSignatureHelpers.GetAzureArtifactSigningCertificate(signature);
            }

            string algorithmName;

            // The certificate is needed only to choose the hashing algorithm, which is read before
            // the manifest is written.
            using (certificate)
                algorithmName = certificate.GetHashingAlgorithmName();

            try
            {
                // The manifest is written from the same signature object whose ManifestFile path
                // SignTool then receives.
                AzureArtifactSigningManifestSerializer.Serialize(signature);

                using (certificate)
                    SignTool.SignWithArtifactSigning(signable, algorithmName, TimeStampServerUrl, signature.ManifestFile, null, null, DigitalSignatureHelpers.GetSigningTimeout());
            }
            finally
            {
                // Deleted in finally so the temporary manifest is removed whether serialization or
                // signing succeeds or fails.
                ActionsExtensions.SafeInvoke(() => File.Delete(signature.ManifestFile));
            }
        }

        private class EndpointFormatValidator : UrlFormatValidator
        {
            public override bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                if (objectToValidate is string text)
                {
                    if (Endpoints.Values.Contains(text))
                        return true;

                    return UrlFormatValidator.Validate(sender, text);
                }

                return true;
            }

            /// <summary>
            /// One shared instance of the base check, called by delegation because this class
            /// overrides Validate.
            /// </summary>
            private static readonly SigningMethodViewModel.UrlFormatValidator UrlFormatValidator = new SigningMethodViewModel.UrlFormatValidator();
        }
    }
}
