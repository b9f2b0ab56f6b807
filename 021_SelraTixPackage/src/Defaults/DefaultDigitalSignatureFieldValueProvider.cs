/*
 * Fills in the derived fields of a digital signature. Azure signatures get a manifest path in the
 * package temp directory, named with the hash code of package.DigitalSignature, for example
 * manifest-12345.json. Test-certificate signatures get their file path and a subject built from
 * the publisher. These are set first because loading the test certificate reads them. The
 * certificate is then loaded from package.DigitalSignature, and its hash algorithm and subject
 * overwrite the holder's values.
 */
using System.IO;

using SelraTix.Commons;
using SelraTix.Package.Helpers;

namespace SelraTix.Package.Defaults;

public class DefaultDigitalSignatureFieldValueProvider : IDefaultValueProvider<DigitalSignature, object>
{
	public object Provide(BasePackage package, DigitalSignature propertyHolder)
	{
		if (propertyHolder is AzureArtifactSigningSignature withArtifactSigning)
		{
			withArtifactSigning.ManifestFile = Path.Combine(package.TempDirectory, $"manifest-{package.DigitalSignature.GetHashCode()}.json");
		}
		else if (propertyHolder is TestCertificateSignature withTestCertificate)
		{
			withTestCertificate.Path = DigitalSignatureHelpers.GetTestCertificatePath(package);
			withTestCertificate.Subject = $"CN=\"{package.Publisher}\"";
		}

		using var certificate = DigitalSignatureHelpers.ToX509Certificate2(package.DigitalSignature);

		propertyHolder.HashAlgorithm = certificate.GetHashingAlgorithmName();
		propertyHolder.Subject = certificate.Subject;

		return true;
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (DigitalSignature)propertyHolder);
	}
}
