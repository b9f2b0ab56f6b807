/*
 * Signature settings that find a certificate file by path and carry its password. Value equality
 * is built on the base signature plus both fields.
 */
using System.Collections.Generic;
using System.Security;

namespace SelraTix.Package
{
    public class PathAndPasswordSignature : DigitalSignature
    {
        public override DigitalSignatureSource SignWith { get; set; }

        public string? CertificatePath { get; set; }

        public SecureString? CertificatePassword { get; set; }

        public override bool Equals(object obj)
        {
            // SecureString does not override Equals, so the default comparer compares passwords by
            // reference. Two signatures holding separately created but identical passwords are
            // therefore unequal.
            return obj is PathAndPasswordSignature o
                && base.Equals(obj)
                && CertificatePath == o.CertificatePath
                && EqualityComparer<SecureString?>.Default.Equals(
                    CertificatePassword, o.CertificatePassword);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(
                base.GetHashCode(),
                CertificatePath,
                CertificatePassword);
        }
    }
}
