using Azure.Identity;
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace SelraTix.Package
{
    /// <summary>
    /// Defines properties related to Azure Artifact Signing and DefaultAzureCredential authentication.
    /// To authenticate set Azure user environment variables. 
    /// <a href="https://learn.microsoft.com/en-us/dotnet/api/azure.identity.environmentcredential?view=azure-dotnet"><seealso cref="EnvironmentCredential"/></a>
    /// </summary>
    [ObjectMetadata("Sign with Azure Artifact Signing (formerly Trusted Signing and Azure Code Signing). This signing method requires successful authentication against Azure Artifact Signing server. By default only <code>EnvironmentCredential</code> auth method is enabled. Modify <code>$.digitalSignature.Credentials</code> array to include other authentication methods: <a href=\"https://learn.microsoft.com/en-us/dotnet/api/azure.identity.defaultazurecredential?view=azure-dotnet\">DefaultAzureCredential</a> If one auth method fails, it attempts the next one until authentication is successful. When using default <code>EnvironmentCredential</code> auth method, set following environment variables to provide authentication details before executing <code>galberio build</code> command - <code>AZURE_TENANT_ID</code>, <code>AZURE_CLIENT_ID</code>, and <code>AZURE_CLIENT_SECRET</code>.")]
    public class AzureArtifactSigningSignature : DigitalSignature
    {

        /// <summary>
        /// Optional list of supported credentials. Include one or many from: <a href="https://learn.microsoft.com/en-us/dotnet/api/azure.identity.defaultazurecredential?view=azure-dotnet">DefaultAzureCredential</a>
        /// </summary>
        [DefaultValueMetadata("[\r\n    \"EnvironmentCredential\"\r\n]", true)]
        [DefaultValue(typeof(DefaultAzureArtifactSigningCredentialsProvider), false)]
        [ValidEnumStringRange]
        [PropertyMetadata("Optional array of supported authentication credentials. Include one or many from: <a href=\"https://learn.microsoft.com/en-us/dotnet/api/azure.identity.defaultazurecredential?view=azure-dotnet\">DefaultAzureCredential</a>")]
        public List<AzureArtifactSigningCredentials> Credentials { get; set; } = new List<AzureArtifactSigningCredentials>(1) { AzureArtifactSigningCredentials.EnvironmentCredential };
     

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureArtifactSigningSignature"/> class.
        /// </summary>
        public AzureArtifactSigningSignature()
        {
            // Sets the value that matches the schema's Const of "AzureArtifactSigning", so a newly
            // built instance passes the Required and enum-range checks on SignWith without further
            // setup.
            SignWith = DigitalSignatureSource.AzureArtifactSigning;
        }

        /// <summary>
        /// Specifies signing method.
        /// </summary>
        [PropertyMetadata("Specifies signing method.", Const = "AzureArtifactSigning")]
        [Required]
        [ValidEnumStringRange]
        public override DigitalSignatureSource SignWith { get; set; }

        /// <summary>
        /// URI that aligns with the region where you created your Azure Artifact Signing account and certificate profile.
        /// </summary>
        [PropertyMetadata("URI that aligns with the region where you created your Azure Artifact Signing account and certificate profile.")]
        [Required]
        [ValidUrl]
        public string Endpoint { get; set; }

        /// <summary>
        /// Code signing account name.
        /// </summary>
        [PropertyMetadata("Code signing account name.")]
        [Required]
        public string CodeSigningAccountName { get; set; }

        /// <summary>
        /// Certificate profile name.
        /// </summary>
        [PropertyMetadata("Certificate profile name.")]
        [Required]
        public string CertificateProfileName { get; set; }

        /// <summary>
        /// Optional string value that you can provide to correlate sign requests with your own workflows, such as build identifiers or machine names.
        /// </summary>
        [PropertyMetadata("Optional string value that you can provide to correlate sign requests with your own workflows, such as build identifiers or machine names.")]
        public string CorrelationId { get; set; }

        /// <inherit-doc/>
        [PropertyMetadata(Ignore = true)]
        [JsonIgnore]
        public string ManifestFile { get; set; }

        /// <inherit-doc/>
        public override bool Equals(object obj)
        {
            // The "as" cast yields null for null and for any other DigitalSignature type, so those
            // never compare equal to this one.
            AzureArtifactSigningSignature f = obj as AzureArtifactSigningSignature;

            // Only the endpoint, account, profile and correlation id take part in equality, so
            // settings that differ only in Credentials, their order, or ManifestFile compare
            // equal. Strings are compared ordinally and case-sensitively, so "Account" and
            // "account" differ, while two null values count as equal. GetHashCode combines a
            // subset of these same fields, so equal instances still hash alike.
            return f != null && Endpoint == f.Endpoint && CodeSigningAccountName == f.CodeSigningAccountName && CertificateProfileName == f.CertificateProfileName && CorrelationId == f.CorrelationId;
        }

        /// <inherit-doc/>
        public override int GetHashCode() => HashCode.Combine(CodeSigningAccountName, CertificateProfileName, CorrelationId);

  
    }
}
