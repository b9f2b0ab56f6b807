// Stand-in for Azure.CodeSigning.CertificateProfileSignOperation (package Azure.CodeSigning, not served
// here). No operation is ever started here (see CertificateProfileClient.StartSignAsync).
using System;
using System.Threading;
using Azure.CodeSigning.Models;

namespace Azure.CodeSigning
{
    public class CertificateProfileSignOperation
    {
        protected CertificateProfileSignOperation()
        {
        }

        public virtual Response<SignStatus> WaitForCompletion(CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException(CertificateProfileClient.NotAvailableMessage);
        }
    }
}
