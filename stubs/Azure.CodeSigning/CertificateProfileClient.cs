// Stand-in for Azure.CodeSigning.CertificateProfileClient (package Azure.CodeSigning, not served here).
// The Azure Artifact Signing service is a remote signing server this build cannot reach: every sign
// request fails, saying so; no signature or certificate is ever made up.
using System;
using System.Threading;
using System.Threading.Tasks;
using Azure.CodeSigning.Models;
using Azure.Core;

namespace Azure.CodeSigning
{
    public class CertificateProfileClient
    {
        internal const string NotAvailableMessage =
            "Azure Artifact Signing (Azure.CodeSigning) is not available in this build: the signing service cannot be reached from here.";

        public CertificateProfileClient(TokenCredential credential, Uri endpoint, CertificateProfileClientOptions options = null)
        {
            Credential = credential ?? throw new ArgumentNullException(nameof(credential));
            Endpoint = endpoint ?? throw new ArgumentNullException(nameof(endpoint));
            Options = options ?? new CertificateProfileClientOptions();
        }

        public TokenCredential Credential { get; }

        public Uri Endpoint { get; }

        public CertificateProfileClientOptions Options { get; }

        /// <summary>
        /// Always fails: the request would go to the signing service, which is not available here.
        /// </summary>
        public virtual Task<CertificateProfileSignOperation> StartSignAsync(string codeSigningAccountName, string certificateProfileName, SignRequest body, string xCorrelationId = null, CancellationToken cancellationToken = default)
        {
            return Task.FromException<CertificateProfileSignOperation>(new NotSupportedException(NotAvailableMessage));
        }
    }
}
