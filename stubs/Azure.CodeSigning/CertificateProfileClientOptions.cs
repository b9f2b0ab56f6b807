// Stand-in for Azure.CodeSigning.CertificateProfileClientOptions (package Azure.CodeSigning, not served
// here). Diagnostics and Retry come from Azure.Core's ClientOptions.
using Azure.Core;

namespace Azure.CodeSigning
{
    public class CertificateProfileClientOptions : ClientOptions
    {
        public enum ServiceVersion
        {
            V2022_06_15_preview = 1
        }

        public CertificateProfileClientOptions(ServiceVersion version = ServiceVersion.V2022_06_15_preview)
        {
            Version = version;
        }

        public ServiceVersion Version { get; }
    }
}
