// Stand-in for the Azure.CodeSigning.Models types the suite calls (package Azure.CodeSigning, not served
// here): the sign request it builds and the status it would read back from the signing service.
using System;

namespace Azure.CodeSigning.Models
{
    public readonly struct SignatureAlgorithm : IEquatable<SignatureAlgorithm>
    {
        private readonly string _value;

        public SignatureAlgorithm(string value)
        {
            _value = value ?? throw new ArgumentNullException(nameof(value));
        }

        public static SignatureAlgorithm RS256 { get; } = new SignatureAlgorithm("RS256");

        public bool Equals(SignatureAlgorithm other) => string.Equals(_value, other._value, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is SignatureAlgorithm other && Equals(other);

        public override int GetHashCode() => _value?.ToUpperInvariant().GetHashCode() ?? 0;

        public override string ToString() => _value;
    }

    public class SignRequest
    {
        public SignRequest(SignatureAlgorithm signatureAlgorithm, byte[] digest)
        {
            SignatureAlgorithm = signatureAlgorithm;
            Digest = digest ?? throw new ArgumentNullException(nameof(digest));
        }

        public SignatureAlgorithm SignatureAlgorithm { get; }

        public byte[] Digest { get; }
    }

    public class SignStatus
    {
        internal SignStatus()
        {
        }

        public byte[] Signature { get; }

        public byte[] SigningCertificate { get; }
    }
}
