/*
 * Signature option that asks for a freshly generated self-signed test certificate. The source is
 * fixed in the constructor, and equality rests on the base class alone.
 */
using System.Text.Json.Serialization;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Sign with a new, generated, self-signed certificate. Please " +
        "note that this signing option is exclusively intended for testing purposes " +
        "and should not be utilized for production applications." +
        "Certificate should be imported to Trusted Root Certification Authorities. " +
        "The password is empty.")]
    public class TestCertificateSignature : DigitalSignature
    {
        /// <summary>
        /// Presetting SignWith means an instance built in code already carries the matching source,
        /// before any JSON is applied.
        /// </summary>
        public TestCertificateSignature()
        {
            SignWith = DigitalSignatureSource.GenerateTestCertificate;
        }

        [PropertyMetadata("Specifies signing method.", Const = "GenerateTestCertificate")]
        [Required]
        [ValidEnumStringRange]
        public override DigitalSignatureSource SignWith { get; set; }

        /// <summary>
        /// Left out of JSON, generated docs, Equals and GetHashCode, so two instances that differ
        /// only in Path compare equal.
        /// </summary>
        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public string? Path { get; set; }

        public override bool Equals(object obj)
        {
            return obj is TestCertificateSignature && base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
