/*
 * Holds the editable settings for signing through Azure Artifact Signing. The constructor loads
 * them from SigningSettings, the properties back data-bound form fields with validation
 * attributes, and SaveSettings writes them back. ToDigitalSignature turns the current values into
 * an AzureArtifactSigningSignature. ValidatePreference runs the base checks and then contacts
 * Azure to fetch the signing certificate, which fills in HashAlgorithm and Subject. Those two
 * values are only as current as the last successful validation.
 */
namespace BriroVex.Models;

using SelraTix.Commons;
using SelraTix.Package;
using SelraTix.Package.Helpers;
using SelraTix.Presentation;
using SelraTix.Signature;

using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Azure;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

class AzureArtifactSigningPreference : SigningPreference
{
    public const string Name = "TrustedSigningViewModel";

    /// <summary>
    /// Maps each endpoint URL, which is the value kept in settings, to the label shown in the UI.
    /// EndpointText and EndpointFormatValidator translate between the two sides.
    /// </summary>
    public static readonly ReadOnlyDictionary<string, string> EndpointsValues =
        new(new Dictionary<string, string>
        {
            ["https://eus.codesigning.azure.net"] = "East US - https://eus.codesigning.azure.net",
            ["https://wcus.codesigning.azure.net"] = "West Central US - https://wcus.codesigning.azure.net",
            ["https://wus3.codesigning.azure.net"] = "West US 3 - https://wus3.codesigning.azure.net",
            ["https://wus2.codesigning.azure.net"] = "West US 2 - https://wus2.codesigning.azure.net",
            ["https://neu.codesigning.azure.net"] = "North Europe - https://neu.codesigning.azure.net",
            ["https://weu.codesigning.azure.net"] = "West Europe - https://weu.codesigning.azure.net",
        });

    public static ReadOnlyDictionary<string, string> Endpoints => EndpointsValues;

    public override string DisplayValue { get; } = "Sign with Azure Artifact Signing";

    public AzureArtifactSigningPreference(SigningSettings signingSettings, Func<string> workingDirectoryProvider) : base(signingSettings)
    {
        _workingDirectoryProvider = workingDirectoryProvider;

        // An empty stored endpoint falls back to the first key the dictionary enumerates, so a
        // fresh setup starts with a preset region instead of a blank field.
        _endpoint = signingSettings.TrustedSigningEndpoint!.IsNotEmpty() ? signingSettings.TrustedSigningEndpoint! : Endpoints.Select(x => x.Key).FirstOrDefault();
        _accountName = signingSettings.TrustedSigningAccountName;
        _certProfileName = signingSettings.TrustedSigningCertProfileName;
        _correlationId = signingSettings.TrustedSigningCorrelationId;
        // Likewise, an empty stored timestamp URL falls back to the first entry of
        // TimestampServers.
        _timestampServer = signingSettings.TimeStampServerUrl!.IsNotEmpty() ? signingSettings.TimeStampServerUrl! : TimestampServers.FirstOrDefault();
    }

    private readonly Func<string> _workingDirectoryProvider;

    private string _endpoint;
    public string Endpoint
    {
        get => _endpoint;
        set => SetProperty(ref _endpoint!, value);
    }

    /// <summary>
    /// Both validators receive the display text, not the stored URL. A preset label passes the
    /// format check through EndpointFormatValidator, while free text must be a URL.
    /// </summary>
    [PropertyValidator(nameof(EndpointText), Validator = typeof(FieldRequiredValidator), Error = "Endpoint is required.", UpdateSourceOnError = true)]
    [PropertyValidator(nameof(EndpointText), Validator = typeof(EndpointFormatValidator), Error = "Endpoint is not a valid URL.", UpdateSourceOnError = true)]
    public string? EndpointText
    {
        get { return Endpoint.IsEmpty() ? null : Endpoints.TryGetValue(Endpoint ?? string.Empty, out string? existingEndpoint) ? existingEndpoint : Endpoint; }
        set
        {
            string existingValue = Endpoints.Where(e => e.Value.Equals(value)).Select(e => e.Key).FirstOrDefault();
            if (existingValue.IsNotEmpty())
            {
                Endpoint = existingValue;
            }
            else
            {
                Endpoint = value;
            }

            // The value is stored through Endpoint, so EndpointText is validated and announced
            // explicitly here. This makes the bound field re-read both its text and its error
            // state.
            ValidateProperty(nameof(EndpointText));
            OnPropertyChanged(nameof(EndpointText));
        }
    }

    private string _accountName;
    [PropertyValidator(nameof(AccountName), Validator = typeof(FieldRequiredValidator), Error = "Account name is required.", UpdateSourceOnError = true)]
    public string AccountName
    {
        get => _accountName;
        set => SetProperty(ref _accountName!, value);
    }

    private string _certProfileName;
    [PropertyValidator(nameof(CertProfileName), Validator = typeof(FieldRequiredValidator), Error = "Certificate profile name is required.", UpdateSourceOnError = true)]
    public string CertProfileName
    {
        get => _certProfileName;
        set => SetProperty(ref _certProfileName, value);
    }

    private string _correlationId;
    public string CorrelationId
    {
        get => _correlationId;
        set => SetProperty(ref _correlationId!, value);
    }

    private string _timestampServer;
    [PropertyValidator(nameof(TimestampServer), Validator = typeof(UrlFormatValidator), Error = "Timestamp server is not a valid URL.", UpdateSourceOnError = true)]
    public string TimestampServer
    {
        get => _timestampServer;
        set => SetProperty(ref _timestampServer, value);
    }

    /// <summary>
    /// Writes back the same five settings the constructor reads. The values are stored without
    /// rerunning validation.
    /// </summary>
    public override void SaveSettings()
    {
        SigningSettings.TrustedSigningEndpoint = Endpoint;
        SigningSettings.TrustedSigningAccountName = AccountName;
        SigningSettings.TrustedSigningCertProfileName = CertProfileName;
        SigningSettings.TrustedSigningCorrelationId = CorrelationId;
        SigningSettings.TimeStampServerUrl = TimestampServer;
    }

    /// <summary>
    /// HashAlgorithm and Subject are filled by ValidateAzureConnection, so they carry whatever the
    /// last successful validation set. The manifest path is built from the working directory
    /// provider at each call, and the credentials are listed shared token cache first, then
    /// interactive browser.
    /// </summary>
    public override DigitalSignature ToDigitalSignature()
    {
        return new AzureArtifactSigningSignature
        {
            Endpoint = Endpoint,
            CodeSigningAccountName = AccountName,
            CertificateProfileName = CertProfileName,
            CorrelationId = CorrelationId,
            TimestampServer = TimestampServer,
            HashAlgorithm = HashAlgorithm,
            Subject = Subject,
            ManifestFile = Path.Combine(_workingDirectoryProvider(), "ats.manifest.json"),
            Credentials = [AzureArtifactSigningCredentials.SharedTokenCacheCredential, AzureArtifactSigningCredentials.InteractiveBrowserCredential],
        };
    }

    public override void OnSelected()
    {
        base.OnSelected();
    }

    /// <summary>
    /// The Azure call runs after the base checks, even when those checks have reported errors.
    /// </summary>
    public override void ValidatePreference()
    {
        base.ValidatePreference();

        ValidateAzureConnection();
    }

    private void ValidateAzureConnection()
    {
        try
        {
            X509Certificate2 signingCertificate;

            DigitalSignature digitalSignature = ToDigitalSignature();
            if (digitalSignature is AzureArtifactSigningSignature azure)
            {
                try
                {
                    // A 403 from Azure, possibly wrapped and hence unwrapped first, triggers one
                    // sign-out and a single retry so a cached identity can be replaced. A second
                    // failure falls through to the outer catch.
                    signingCertificate = DigitalSignatureHelpers.GetAzureArtifactSigningCertificate(azure, default);
                }
                catch (Exception ex) when (ex.Unwrap() is RequestFailedException { Status: 403 })
                {
                    DigitalSignatureHelpers.SignOutFromAzureArtifactSigning().GetAwaiter().GetResult();
                    signingCertificate = DigitalSignatureHelpers.GetAzureArtifactSigningCertificate(azure, default);
                }
            }
            else
            {
                signingCertificate = digitalSignature.ToX509Certificate2();
            }

            // The certificate is needed only for its hash algorithm and subject, so it is disposed
            // right after they are copied.
            using (signingCertificate)
            {
                HashAlgorithm = signingCertificate.GetHashingAlgorithmName();
                Subject = signingCertificate.Subject;
            }

            // Success clears the connection error on all three fields that identify the Azure
            // account.
            RemoveError(nameof(EndpointText));
            RemoveError(nameof(AccountName));
            RemoveError(nameof(CertProfileName));
        }
        catch (Exception)
        {
            // Any exception, including a failed retry, marks all three fields with the same
            // message, because the failure does not say which detail is wrong.
            AddError(nameof(EndpointText), InvalidAzureConnectionDetailsMessage);
            AddError(nameof(AccountName), InvalidAzureConnectionDetailsMessage);
            AddError(nameof(CertProfileName), InvalidAzureConnectionDetailsMessage);
        }
    }

    private static readonly string InvalidAzureConnectionDetailsMessage = "Invalid Azure Artifact Signing account details.";

    private class EndpointFormatValidator : UrlFormatValidator
    {
        private static readonly UrlFormatValidator UrlFormatValidator = new UrlFormatValidator();

        public override bool Validate(NotifyDataErrorInfoSupport sender, object? objectToValidate)
        {
            if (objectToValidate is string endpointUrl)
            {
                if (Endpoints.Values.Contains(endpointUrl))
                {
                    return true;
                }

                return UrlFormatValidator.Validate(sender, endpointUrl);
            }

            return true;
        }
    }
}
