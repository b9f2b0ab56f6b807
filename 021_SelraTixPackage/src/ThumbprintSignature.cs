/*
 * Signature option that picks an installed certificate by its thumbprint.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Serialization;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Sign with a thumbprint of a valid, active certificate " +
        "with a private key, which is imported into the Personal certificate " +
        "store. The certificate's thumbprint can be found by checking the " +
        "properties of the certificate file or, when it's imported, in " +
        "<code>certmgr.exe</code> app.")]
    public class ThumbprintSignature : DigitalSignature
    {
        /// <summary>
        /// SignWith is preset so that instances built in code report the Thumbprint source.
        /// </summary>
        public ThumbprintSignature()
        {
            SignWith = DigitalSignatureSource.Thumbprint;
        }

        [PropertyMetadata("Specifies signing method.", Const = "Thumbprint")]
        [Required]
        [ValidEnumStringRange]
        public override DigitalSignatureSource SignWith { get; set; }

        [PropertyMetadata("Certificate's thumbprint.")]
        [Required]
        [ValidThumbprint]
        public string? Thumbprint { get; set; }

        /// <summary>
        /// Hidden from JSON and docs, so it can only be set in code.
        /// </summary>
        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public StoreLocation? StoreLocation { get; set; }

        /// <summary>
        /// Equality looks at Thumbprint alone, with ordinal, case-sensitive comparison, so "AB12"
        /// and "ab12" differ. StoreLocation and any base-class state are ignored. GetHashCode
        /// hashes the same single field, so equal objects hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ThumbprintSignature o && Thumbprint == o.Thumbprint;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(Thumbprint);
        }
    }
}
