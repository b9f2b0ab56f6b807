namespace SelraTix.Package
{
    /// <summary>
    /// Signing methods named by <c>$.digitalSignature.signWith</c>; the names match the Const
    /// values of the signature types.
    /// </summary>
    public class DigitalSignatureSource : EnumString
    {
        public DigitalSignatureSource(string name)
            : base(name) { }

        public static readonly DigitalSignatureSource Thumbprint = new DigitalSignatureSource("Thumbprint");
        public static readonly DigitalSignatureSource GenerateTestCertificate = new DigitalSignatureSource("GenerateTestCertificate");
        public static readonly DigitalSignatureSource AzureArtifactSigning = new DigitalSignatureSource("AzureArtifactSigning");
    }
}
