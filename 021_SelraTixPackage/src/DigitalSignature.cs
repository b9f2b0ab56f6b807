using System.Text.Json.Serialization;
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    /// <summary>
    /// Base of the signature sections; the concrete type is chosen from <c>signWith</c> when read.
    /// Subject and HashAlgorithm come from the certificate, not from the package file.
    /// </summary>
    [ObjectMetadata("Digital signature used to sign the package and the files in it.")]
    public abstract class DigitalSignature : PackageObject
    {
        public abstract DigitalSignatureSource SignWith { get; set; }

        [PropertyMetadata("Timestamp server URL.")]
        [ValidTimestampServer]
        public string? TimestampServer { get; set; }

        [PropertyMetadata("Regular expressions matched against the target paths of the package's files; " +
            "matching files are not signed.")]
        public List<string>? Exclusions { get; set; }

        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public string? Subject { get; set; }

        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public string? HashAlgorithm { get; set; }

        /// <summary>
        /// Set once the certificate's subject and hash algorithm were copied onto this signature.
        /// </summary>
        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        [DefaultValue(typeof(DefaultDigitalSignatureFieldValueProvider))]
        public object? CertificateFieldsApplied { get; set; }

        /// <summary>
        /// Compares the signing method and timestamp server; the certificate-derived fields do not
        /// take part.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is DigitalSignature o && SignWith == o.SignWith && TimestampServer == o.TimestampServer;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(SignWith, TimestampServer);
        }
    }
}
