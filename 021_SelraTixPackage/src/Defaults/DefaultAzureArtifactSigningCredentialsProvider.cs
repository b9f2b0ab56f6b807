/*
 * Supplies the default sign-in list for Azure Artifact Signing: a new list holding only
 * EnvironmentCredential, which matches the JSON in the metadata. The untyped overload casts the
 * holder and throws on any other type.
 */
using System.Collections.Generic;

namespace SelraTix.Package.Defaults;

[DefaultValueMetadata("[\r\n    \"EnvironmentCredential\"\r\n]", true)]
internal class DefaultAzureArtifactSigningCredentialsProvider : IDefaultValueProvider<AzureArtifactSigningSignature, List<AzureArtifactSigningCredentials>>
{
	public List<AzureArtifactSigningCredentials> Provide(BasePackage package, AzureArtifactSigningSignature propertyHolder)
	{
		return [AzureArtifactSigningCredentials.EnvironmentCredential];
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (AzureArtifactSigningSignature)propertyHolder);
	}
}
